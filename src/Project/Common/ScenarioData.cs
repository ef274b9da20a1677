/*
 * Describes one scenario as plain data: header values (two version numbers, the IPA flag, player
 * and name), a ScenarioConfig listing named backgrounds, images, positions, sounds and other
 * entries, and an ordered list of ScenarioDetails steps. Each step keeps its settings as strings
 * (Command, Move, Effect, Position) rather than as enum values, and the nested enums list the
 * named values those strings are meant to hold.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Project.Common {
	public class ScenarioData {
		public int Version = 0;
		public int ScenarioVersion = 0;
		public bool IPA = false;
		public string Player;
		public string Name = "";
		/// <summary>
		/// Config and ScenarioList start as empty, non-null objects, while Player starts as null.
		/// </summary>
		public ScenarioData.ScenarioConfig Config = new ScenarioData.ScenarioConfig();
		public List<ScenarioData.ScenarioDetails> ScenarioList = new List<ScenarioData.ScenarioDetails>();
		/// <summary>
		/// Every member has an explicit number from 0 to 15, so reordering the members does not
		/// change their numeric values.
		/// </summary>
		public enum Command {
			BackGround = 0,
			Image = 1,
			Intro = 2,
			Char = 3,
			Sentence = 4,
			RandomSentence = 5,
			RandomSentenceSpeak = 6,
			Label = 7,
			Switch = 8,
			Speak = 9,
			Goto = 10,
			Effect = 11,
			Help = 12,
			HelpSentence = 13,
			End = 14,
			Start = 15,
		}
		// 画像コマンドの動き（ScenarioDetails.Move の文字列）
		public enum Move {
			In,
			Out,
			Move,
		}
		// 画像コマンドの演出（ScenarioDetails.Effect の文字列、未指定は None）
		public enum SceneEffect {
			None,
			GoLeft,
			GoRight,
			Fade,
		}
		[System.Serializable]
		public class ScenarioConfig {
			/// <summary>
			/// This count is a separate field. Nothing here keeps it in step with Characters.Count.
			/// </summary>
			public int NumberOfCharacters = 0;
			public List<ScenarioData.BackGround>  BackGrounds = new List<ScenarioData.BackGround>();
			public List<string> Characters = new List<string>();
			public List<string> DefaultCharacters = new List<string>();
			public List<string> Particles = new List<string>();
			public List<string> Effects = new List<string>();
			public List<ScenarioData.Position>  Positions = new List<ScenarioData.Position>();
			public List<ScenarioData.Sound> Sounds = new List<ScenarioData.Sound>();
			public List<ScenarioData.Image>  Images = new List<ScenarioData.Image>();
		}
		[System.Serializable]
		public class BackGround {
			public string Name = "";
			public string FileName = "";
		}
		[System.Serializable]
		public class Image {
			public string Name = "";
			public string FileName = "";
		}
		[System.Serializable]
		public class Position {
			public string Name = "";
			public int CenterX = 0;
			public int CenterY = 0;
			public int Depth = 0;
			/// <summary>
			/// The scales default to 1.0 rather than 0, so an entry that is left unset has a scale
			/// of one instead of zero.
			/// </summary>
			public float ScaleX = 1.0f;
			public float ScaleY = 1.0f;
		}
		[System.Serializable]
		public class Sound {
			/// <summary>
			/// These fields default to null, unlike the name fields of the other config classes,
			/// which default to an empty string.
			/// </summary>
			public string Name = null;
			public string FileName = null;
		}
		[System.Serializable]
		public class ScenarioDetails {
			/// <summary>
			/// This is a plain string. The class never refers to the Command enum, so any matching
			/// against it happens outside this type.
			/// </summary>
			public string Command = "";
			public string Name = "";
			public bool IsWait = false;
			public bool IsHidden = false;
			public bool IsRandom = false;
			public float Percentage = 0f;
			public string Expression = "";
			public string Motion = "";
			public string Move = "";
			public string Effect = "";
			public string Position = "";
			public string Label = "";
			public string JapaneseText = "";
			public string EnglishText = "";
			public int Point = 0;
			public string VoiceText = "";
			public string JuliusText = "";
			public int speechID = 0;
			public string VoiceFile = "";
			public string EditEnglishText = "";
			/// <summary>
			/// This is the only flag in this class that defaults to true.
			/// </summary>
			public bool addSwitchCntFlag = true;
		}
	}
}
