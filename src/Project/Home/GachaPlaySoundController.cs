/*
 * Plays the gacha sound effects on a fixed timetable while the draw animation runs. Start replaces
 * the current BGM with the gacha track and starts UpdateLoad. UpdateLoad adds each frame's
 * deltaTime to a timer and plays the next table entry once the timer passes that entry's time.
 * Polling GachaPlayController's skip flag cancels any effects not yet played.
 */
using Project.Common;
using UnityEngine;

namespace Project.Home
{
	public class SoundTable
	{
		public float time { get; set; }
		public SoundManager.AudioData audioData { get; set; }
	}
	
	public class GachaPlaySoundController : MonoBehaviour
	{
		private GachaPlayController playController;
		private float time;
		
		/// <summary>
		/// Entries must stay in ascending time order, because the index only moves forward; times
		/// are seconds counted from the start of UpdateLoad.
		/// </summary>
		private SoundTable[] soundTables = new SoundTable[]
		{
			new SoundTable() {time = 0, audioData = SoundManager.AudioData.GachaSE3},
			new SoundTable() {time = 0.816f, audioData = SoundManager.AudioData.GachaSE4},
			new SoundTable() {time = 1.383f, audioData = SoundManager.AudioData.GachaSE5},
			new SoundTable() {time = 1.51f, audioData = SoundManager.AudioData.GachaSE6},
			new SoundTable() {time = 2.14f, audioData = SoundManager.AudioData.GachaSE8},
			new SoundTable() {time = 2.5f, audioData = SoundManager.AudioData.GachaSE9},
			new SoundTable() {time = 2.911f, audioData = SoundManager.AudioData.GachaSE7},
			new SoundTable() {time = 3.5f, audioData = SoundManager.AudioData.GachaSE9},
			new SoundTable() {time = 4.2f, audioData = SoundManager.AudioData.GachaSE9},
			new SoundTable() {time = 5.3f, audioData = SoundManager.AudioData.GachaSE10},
			new SoundTable() {time = 5.4f, audioData = SoundManager.AudioData.GachaSE11},
			new SoundTable() {time = 6.4f, audioData = SoundManager.AudioData.GachaSE11},
			new SoundTable() {time = 7.2f, audioData = SoundManager.AudioData.GachaSE11},
			new SoundTable() {time = 11.4f, audioData = SoundManager.AudioData.GachaSE12},
		};
		
		void Start()
		{
			// The play controller must be on this same GameObject; it is used only to read the
			// skip flag.
			playController = GetComponent<GachaPlayController>();
			SoundManager.Instance.StopBGM();
			SoundManager.Instance.PlayBGM(SoundManager.AudioData.Gacha);
			StartCoroutine(UpdateLoad());
		}
		
		private System.Collections.IEnumerator UpdateLoad()
		{
			for (var i = 0; i < soundTables.Length;)
			{
				if (playController.GetSkip())
				{
					yield break;
				}
				
				yield return null;
				
				time += Time.deltaTime;
				
				// At most one entry fires per frame, so when two times have both passed, e.g. 5.3
				// and 5.4 after a long frame, they play on consecutive frames.
				if (time > soundTables[i].time)
				{
					SoundManager.Instance.PlaySE(soundTables[i].audioData);
					i++;
				}
			}
		}
	}
}
