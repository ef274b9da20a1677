/*
 * Holds app-wide settings, account and login state, and the state of the lesson being played in a
 * single persistent MonoBehaviour, reached through the lazily created Instance property. Most
 * settings and account values are read from and written to PlayerPrefs on every access. Account
 * keys get a per-environment prefix from GetKeyData, and several of them fall back to the
 * ToolSystem.Platform preference store when PlayerPrefs is empty. The current lesson selection
 * lives in the static PlayGameInfo, while per-utterance scores, phoneme data and answers
 * accumulate in the static GameResult through SetQuestResult and the Add methods. When a lesson
 * ends, one of the EndRequest getters averages those totals into a request object and trims its
 * phoneme list with ClampPhonemeList. Update also restores stamina from the last battery timestamp
 * while the object is alive.
 */
using Microsoft.CognitiveServices.Speech;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ToolSystem;
using UnityEngine.UI;
using Project.OrganizationRegist;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;


namespace Project.Common
{
	public class PlayData : MonoBehaviour
	{
		/// <summary>
		/// Values are numbered from Home = 0 in declaration order, so inserting or reordering a
		/// member shifts the number of every member after it; anything that stores or compares
		/// these as ints would then refer to a different entry.
		/// </summary>
		public enum HelpType
		{
			Home = 0,
			Study,
			Mic,
			SayIt,
			SpeechTraining,
			RolePlay,
			Factory,
			Design,
			Friend,
			Guild,
			PhonicsGame,
			SentenceGame,
			Pictogram,
			LightningGame,
			LightningGameResult,
			PictureORG,
			TranslationWordORG,
			NumberORG,
			PronunciationORG,
			IntroductionORG,
			TranslationSentenceORG,
			RolePlayingORG,
			LightningGameORG,
			SentenceGameORG,
			PhonicsGameORG,
			ReadingORG,
			SimulationORG,
			ToeicQuizORG,
			InterviewORG,
			FAQ
		}

		// LPT Learn Practice Try
		public enum LPT
		{
			Learn = 1,
			Practice,
			Try,
			Test = Try
		}

		/// <summary>
		/// Selected by the title screen flow and kept in isTitleSelectedPlayMode; None = 0 is also
		/// the default value of that field.
		/// </summary>
		public enum TttleSelectedPlayMode
		{
			None = 0,
			GeneralMode,
			OrganizationMode,
		}

		/// <summary>
		/// Ranks run from RankS = 1 to RankD = 5, followed by Skip = 6 and non = 7. The debug
		/// backing field resultEffect starts at non.
		/// </summary>
		public enum ResultEffect
		{
			RankS = 1,
			RankA,
			RankB,
			RankC,
			RankD,
			Skip,
			non
		}

		/// <summary>
		/// Returns the first character name from the list below that appears anywhere in name,
		/// ignoring case, or an empty string when none matches. Passing null throws a
		/// NullReferenceException from Contains. Example: "EMMY_smile" matches "Emmy" and returns
		/// "Emmy" in the enum's own spelling.
		/// </summary>
		public static string GetCharName( string name)
		{
			
			var charName = "";
			// The list is built from Character member names on every call, so renaming an enum
			// member changes what is matched. The list order decides which name wins when a string
			// contains more than one.
			List<String> isCharName = new List<String>()
			{
				Character.Alicia.ToString(),
				Character.Ralph.ToString(),
				Character.Lindsey.ToString(),
				Character.Daniel.ToString(),
				Character.Ted.ToString(),
				Character.Emmy.ToString(),
				Character.John.ToString(),
				Character.Geppetto.ToString(),
			 };

			foreach (var s in isCharName)
			{
				// Substring match, not whole-word: "Alicia" is found inside "talicia01". The loop
				// stops at the first hit, so later names in the list are never checked for that
				// input.
				if (name.Contains(s, StringComparison.OrdinalIgnoreCase))
				{
					charName = s;
					break;
				}
			}
			return charName;
        }

		/// <summary>
		/// Backing field for the Instance property; it stays null until the first access finds or
		/// creates the component.
		/// </summary>
		private static PlayData instance;
		/// <summary>
		/// Set in OnApplicationQuit so that Instance returns null during shutdown instead of
		/// creating a fresh object.
		/// </summary>
		private static bool isQuit = false;
        public int m_playCharacterID;
        public string m_playCharacterNameEn;

        /// <summary>
        /// Accumulates frame time in Update so the stamina check runs about once per second rather
        /// than every frame.
        /// </summary>
        private float m_deltaTime;
		/// <summary>
		/// Number of seconds of real time needed to restore one stamina point, so 180 seconds gives
		/// one point.
		/// </summary>
		private const int HEAL_INTERVAL = 180;
		public SmallItem selectItem;
		public bool IsLogOutError = false;

		#region Setting
		/// <summary>
		/// Login-related key suffixes; the account properties prepend GetKeyData() to them, so each
		/// server environment keeps separate saved values.
		/// </summary>
		const string SAVE_KEY_LOGIN_ID = "LoginID";
		const string SAVE_KEY_LOGIN_STATUS = "LoginStatus";
        #endregion
        const string SAVE_KEY_DEVICE_ID = "DeviceID";
		const string SAVE_KEY_IS_LOGIN_ACOUNT_TYPE = "IsLoginAccountType";
		const string SAVE_KEY_USER_CODE = "UserCode";
		const string SAVE_KEY_ORGANIZATION_CODE = "OrganizationCode";
		const string SAVE_KEY_GENERAL_MODE_CONTROL_FLAG = "GeneralModeControlFlag";
		const string SAVE_KEY_KJE_ACOUSTIC_MODEL_CONTROL_FLAG = "KJEAcousticModelControlFlag";
		const string SAVE_KEY_IAP = "WinIAP";
		const string SAVE_KEY_ORGANIZATION_NEW_QR = "OrganizationCodeNewQR";

		#region SceneTransitionState

		/// <summary>
		/// Public account-type strings; they are kept separate from the SAVE_KEY constants, which
		/// are only key suffixes.
		/// </summary>
		public const string ACCOUNT_TYPE_SHARED_QR = "ACCOUNT_TYPE_SHARED_QR";
		public const string ACCOUNT_TYPE_EXCLUSIVE = "ACCOUNT_TYPE_EXCLUSIVE";
		const string SAVE_KEY_IS_LOGIN_ID_PW = "IsLoginAccountPW";
        const string SAVE_KEY_SESSION_ID = "saveSession";
        const string SAVE_KEY_MAIL_ORGANIZATIONID = "mailOrganizationID";
        const string SAVE_KEY_MAIL_ORGANIZATIONNAME = "mailOrganizationName";
		#endregion

		/// <summary>
		/// Maximum number of phoneme entries left in a request by ClampPhonemeList.
		/// </summary>
		const int PHONEME_LIST_COUNT = 55;
		/// <summary>
		/// SetQuestResult multiplies each raw score by POINT_COUNT_RATE, then clamps it into
		/// POINT_COUNT_MIN..POINT_COUNT_MAX, so every per-utterance point lies between 1 and 100.
		/// </summary>
		const int POINT_COUNT_MAX = 100;
		const int POINT_COUNT_MIN = 1;
		const int POINT_COUNT_RATE = 100;

		private bool connectDebug;
		private bool questDebug;
		private bool evalScoreDebug;
		private bool wrapDebug;
		private bool listJumpDebug;
		private bool sayItDebug;
		private bool questResultDebug;
		private bool questRandomDebug;
		/// <summary>
		/// Backing field for isResultEffectDebug; it starts at non.
		/// </summary>
		private PlayData.ResultEffect resultEffect = ResultEffect.non;

		//デバッグ関連
		// debugTTSのON/OFF
		[HideInInspector]
		public bool isDebug = true;
		//リストに保存しているキャラクター名
		[HideInInspector]
		public List<string> m_selectCharacterName = new List<string>();
		//リストに保存してるキャラクターID
		[HideInInspector]
		public List<int> m_selectCharacterID = new List<int>();
		//セリフが残っているキャラクターリスト
		[HideInInspector]
		public List<ScenarioData.ScenarioDetails>  m_talkLogList = new List<ScenarioData.ScenarioDetails>();

		public float DebugWaitTime = 1.0f;
		public float DebugListSpeed = 20.0f;
		public float DebugScrollStop = 10.0f;
		public string questNameDebug = "";

		public bool isDebugMemory = false;
		public bool isDebugEnableTouchToSkipVoice = false;

		public float isDebugMemoryCuntMax = 0;
		public float isDebugMemoryCunt = 0;

		public bool isDebugAzureTTSLog = false;
		public Vector2 debugAzureTTSLogPosition = new Vector2(0,0);
		public bool isDebugWhisperLog = false;
		public bool isDebugVoiceLog = false;
		public bool isDebugVoiceCacheLog = false;


        /// <summary>
        /// Runs every frame while this component is active. It restores stamina when below the
        /// maximum and, in debug builds with isDebugMemory on, records the peak value of
        /// DebugMemory.GetMemory().
        /// </summary>
        void Update()
        {
			//バッテリー(スタミナ)の自然回復の計算
			if (isStamina < isStaminaMax)
			{
				// The timer only advances while stamina is below the maximum, so once the maximum
				// is reached the timer stops and the next check waits until stamina drops again.
				m_deltaTime += Time.deltaTime;
				//フレーム毎ではなく1秒毎に計算を行う
				if (m_deltaTime >= 1.0f)
				{
					// Time elapsed since the last recorded battery time. Example: 400 seconds
					// gives 400 / 180 = 2 points of stamina.
					TimeSpan t = DateTime.Now - isLastBatteryDateTime;
					int seconds = (int)t.TotalSeconds;
					if (seconds / HEAL_INTERVAL > 0)
					{
						// Integer division discards partial intervals, so 179 seconds adds nothing
						// and the timestamp is left unchanged until a full interval has passed.
						isStamina += seconds / HEAL_INTERVAL;
						if (isStamina > isStaminaMax)
						{
							isStamina = isStaminaMax;
						}
                        // Moves the reference time forward by all the elapsed whole seconds
                        // counted here, so the next calculation measures from roughly now.
                        isLastBatteryDateTime = isLastBatteryDateTime.AddSeconds(seconds);
						Debug.Log("バッテリー自然回復！ : " + isLastBatteryDateTime.ToString());
                    }
					// The accumulator is reset whether or not any stamina was added.
					m_deltaTime = 0.0f;
				}
			}
			// isDebugBuild reads Debug.isDebugBuild, so release builds never sample memory even
			// when isDebugMemory is set.
			if ( isDebugBuild && isDebugMemory)
            {
				isDebugMemoryCunt = DebugMemory.GetMemory();

				// Keeps the highest sample seen so far. Nothing in this class lowers
				// isDebugMemoryCuntMax, so it only grows.
				if ( isDebugMemoryCuntMax < isDebugMemoryCunt )
				{
					isDebugMemoryCuntMax = isDebugMemoryCunt;
				}
			}

		}

		/// <summary>
		/// Returns a fresh DebugMemory sample only when isDebugMemory is on, otherwise 0. Unlike
		/// Update, it does not check isDebugBuild.
		/// </summary>
		public float GetMemory()
        {
			float cnt = 0;

			if ( isDebugMemory )
            {
				cnt = DebugMemory.GetMemory();
			}

			return cnt;
        }

		/// <summary>
		/// Unity calls this when the application exits. Setting isQuit here stops Instance from
		/// creating a new PlayData object while objects are being torn down.
		/// </summary>
		void OnApplicationQuit()
		{
			isQuit = true;
		}

        //ほとんどの処理がUpdateで行ってしまっているので、PlayDataを持っていない一部のシーンではスタミナを計算できない
        public void StaminaCalculation()
        {
            if (isStamina < isStaminaMax)
            {
                // Same restore rule as Update (one point per 180 seconds, capped at isStaminaMax,
                // reference time moved forward by the elapsed seconds), but applied at once with
                // no one-second throttle and no log.
                TimeSpan t = DateTime.Now - isLastBatteryDateTime;
                int seconds = (int)t.TotalSeconds;
                if (seconds / HEAL_INTERVAL > 0)
                {
                    isStamina += seconds / HEAL_INTERVAL;
                    if (isStamina > isStaminaMax)
                    {
                        isStamina = isStaminaMax;
                    }
                    isLastBatteryDateTime = isLastBatteryDateTime.AddSeconds(seconds);
                }
            }
        }

        /// <summary>
        /// Lazy singleton accessor. After quit it returns null. Otherwise it reuses the cached
        /// component, then looks for any PlayData in loaded scenes, and only in play mode creates a
        /// new GameObject. Outside play mode with no PlayData present it returns null.
        /// </summary>
        public static PlayData Instance
		{
			get
			{
				if (isQuit)
				{
					return null;
				}
				if (instance == null)
				{
					// FindObjectOfType picks up a PlayData already placed in a scene, so a scene
					// copy takes priority over creating a new one.
					instance = FindObjectOfType(typeof(PlayData)) as PlayData;
					if (instance == null && UnityEngine.Application.isPlaying)
					{
						GameObject obj = new GameObject("PlayData");
						// DontDestroyOnLoad keeps the created object, and with it all in-memory
						// state such as nickname, stamina and the guild fields, across scene
						// loads.
						DontDestroyOnLoad(obj);
						instance = obj.AddComponent<PlayData>();
					}
				}
				return instance;
			}
		}


		/// <summary>
		/// Mirrors Unity's Debug.isDebugBuild; every debug button method below returns at once when
		/// this is false.
		/// </summary>
		public bool isDebugBuild
		{
			get
			{
				return Debug.isDebugBuild;
			}
		}

		public bool isConnectDebug
		{
			get
			{
				return connectDebug;
			}
			set
			{
				connectDebug = value;
			}
		}

		public bool isQuestDebug
		{
			get
			{
				return questDebug;
			}
			set
			{
				questDebug = value;
			}
		}

		public bool isDebugEvalEdit
		{
			get
			{
				return evalScoreDebug;
			}
			set
			{
				evalScoreDebug = value;
			}
		}

		public bool isDebugWrap
		{
			get
			{
				return wrapDebug;
			}
			set
			{
				wrapDebug = value;
			}
		}

		public bool isDebugListJump
		{
			get
			{
				return listJumpDebug;
			}
			set
			{
				listJumpDebug = value;
			}
		}

		public bool isSayItDebug
		{
			get
			{
				return sayItDebug;
			}
			set
			{
				sayItDebug = value;
			}
		}

		public bool isQuestResultDebug
		{
			get
			{
				return questResultDebug;
			}
			set
			{
				questResultDebug = value;
			}
		}

		public bool isQuestRandomDebug
		{
			get
			{
				return questRandomDebug;
			}
			set
			{
				questRandomDebug = value;
			}
		}

		//エフェクトデバック用
		public PlayData.ResultEffect isResultEffectDebug
		{
			get
			{
				return resultEffect;
			}
			set
			{
				resultEffect = value;
			}
		}

		public int isDebugSayItAnswerCount = -1;

		public int DebugJuliusSoundLv = -1;
		public int DebugJuliusSoundZc = -1;

		public float isDescribeThePicturesAnswerWait = 2.0f;

		public string isDebugAndroidAudioBufferSize = "";

		#region Julius認識評価固定テスト用
		public float DebugPronunciation { get; set; } = 0;
		public float DebugImpression { get; set; } = 0;
		public float DebugFluency { get; set; } = 0;
		public bool DebugHiddenChoice { get; set; } = false;
        #endregion

        //サウンドのオンオフ
        public bool isSoundEnabled
		{
			get
			{
				// Saved through SetBooleanValue as 1 or 0; the default when nothing is stored is
				// on.
				return GetBooleanValue("Omotenashi2_isSoundEnabled", true);
			}
			set
			{
				SetBooleanValue("Omotenashi2_isSoundEnabled", value);
			}
		}

		//言語設定
		LanguageType language = LanguageType.Japanese;
		/// <summary>
		/// The getter always reads PlayerPrefs and defaults to Japanese; the language field only
		/// mirrors the last value set and is never read here.
		/// </summary>
		public LanguageType Language
		{
			get
			{
				// Enum.ToObject accepts any stored int, so a number with no matching LanguageType
				// member comes back as an unnamed enum value rather than an error.
				return (LanguageType)Enum.ToObject(typeof(LanguageType), PlayerPrefs.GetInt("Omotenashi2_isLanguage", (int)LanguageType.Japanese));

			}
			set
			{
				language = value;
				PlayerPrefs.SetInt("Omotenashi2_isLanguage", (int)language);
			}
		}

        public int MyCharacterId = -1;

        // 音量設定
        float volumeVoice = 0.5f;
		/// <summary>
		/// The getter reads PlayerPrefs on every access with a default of 0.5; the volumeVoice
		/// field only keeps the last value written. VolumeBGM and VolumeSE below follow the same
		/// pattern.
		/// </summary>
		public float VolumeVoice {
			get {
				return PlayerPrefs.GetFloat ("Omotenashi2_VolumeVoice", 0.5f);

			} set {
				volumeVoice = value;
				PlayerPrefs.SetFloat ("Omotenashi2_VolumeVoice", volumeVoice);
			}
		}
            
        float volumeBGM = 0.5f;
		public float VolumeBGM {
			get {
				return PlayerPrefs.GetFloat ("Omotenashi2_VolumeBGM", 0.5f);

			} set {
				volumeBGM = value;
				PlayerPrefs.SetFloat ("Omotenashi2_VolumeBGM", volumeBGM);
			}
		}

		float volumeSE = 0.5f;
		public float VolumeSE
		{
			get
			{
				return PlayerPrefs.GetFloat("Omotenashi2_VolumeSE", 0.5f);

			}
			set
			{
				volumeSE = value;
				PlayerPrefs.SetFloat("Omotenashi2_VolumeSE", volumeSE);
			}
		}

		//人の声を大きくするフラグ
		public bool isMicBoostEnabled
		{
			get
			{
				return GetBooleanValue("Omotenashi2_isMicBoostEnabled", false);
			}
			set
			{
				SetBooleanValue("Omotenashi2_isMicBoostEnabled", value);
			}
		}

		//子供と大人自動で切り替えるフラグ
		public bool isisChildCheckEnabled
		{
			get
			{
				return GetBooleanValue("Omotenashi2_isisChildCheckEnabled", false);
			}
			set
			{
				SetBooleanValue("Omotenashi2_isisChildCheckEnabled", value);
			}
		}

		//音声認識の音程自動切り替えフラグ
		public bool isVoiceRecognitionSwitchingEnabled
		{
			get
			{
				return GetBooleanValue("Omotenashi2_isVoiceRecognitionSwitchingEnabled", true);
			}
			set
			{
				SetBooleanValue("Omotenashi2_isVoiceRecognitionSwitchingEnabled", value);
			}
		}

		/// <summary>
		/// Whisperを使用するかどうか
		/// Whisperアカウントでない場合は常に使用しない
		/// </summary>
		public bool IsUseWhisper
        {
			get {
				if (!IsWhisperAccount) return false;
				return GetBooleanValue("Omotenashi2_IsUseWhisper", true);
            }
			set {
				SetBooleanValue("Omotenashi2_IsUseWhisper", value);
            }
        }

		///<summary>一時切り替えのジュリアスかWhisper判定用</summary>
		public bool isVoiceRecognitionSwitchingEnabledTemp
		{
			get
			{
				return GetBooleanValue("Omotenashi2_isVoiceRecognitionSwitchingEnabledTemp", true);
			}
			set
			{
				SetBooleanValue("Omotenashi2_isVoiceRecognitionSwitchingEnabledTemp", value);
			}
		}

		/// <summary>
		/// 音質補正
		/// </summary>
		public bool isRNNoiseCheckEnabled
		{
			get
			{
				return GetBooleanValue("Omotenashi2_isRNNoiseCheckEnabled", false);
			}
			set
			{
				SetBooleanValue("Omotenashi2_isRNNoiseCheckEnabled", value);
			}
		}

		// Speech Synthesis Markup Language (SSML) 
		// https://learn.microsoft.com/ja-jp/azure/cognitive-services/speech-service/speech-synthesis-markup

		// 音声出力のピッチ設定
		float voicePitch = 0.9f;
		public float VoicePitch {
			get {
				return PlayerPrefs.GetFloat ("Omotenashi2_VoicePitch", 0.9f);

			} set {
				voicePitch = value;
				PlayerPrefs.SetFloat ("Omotenashi2_VoicePitch", voicePitch);
			}
		}

		public bool isPushNotification
		{
			get
			{
				return GetBooleanValue("Omotenashi2_PushNotification", false);
			}
			set
			{
				SetBooleanValue("Omotenashi2_PushNotification", value);
			}
		}

		//マイクの認識レベル設定を保持する
		//0:New (3) より高精度に人の音声だけを拾えるモデル
		//1:Base (11)
		//2:Mikan(13) より人の音声だけを拾う確度の高いモデル
		//3:World(15) 全ての声を拾う確度の高いモデル
		const int MIC_RECOGNITION_LV_DEFAULT = 2;
		int voiceType = MIC_RECOGNITION_LV_DEFAULT;
		/// <summary>
		/// Reads PlayerPrefs on every access and falls back to MIC_RECOGNITION_LV_DEFAULT (2) when
		/// nothing has been stored.
		/// </summary>
		public int m_iMicRecognitionLv {
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceLevel", MIC_RECOGNITION_LV_DEFAULT);

			} set {

				voiceType = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceLevel", voiceType);
			}
		}

		//音声データ送信フラグ。本番環境のみ既定で送信する
		public bool isVoiceDataSend
		{
			// The default used when nothing is saved depends on the environment: Production and
			// ProductionOld default to sending, while Development and the Staging types default to
			// not sending. A value that was saved explicitly always wins.
			get
			{
				bool defaultValue = false;
				// A connection type not listed here keeps the initial default of false.
				switch (isConnectionType)
				{
					case WebApiManager.ConnectionType.Development:
					case WebApiManager.ConnectionType.Staging:
					case WebApiManager.ConnectionType.StagingOld:
						{
							defaultValue = false;
							break;
						}
					case WebApiManager.ConnectionType.Production:
					case WebApiManager.ConnectionType.ProductionOld:
						{
							defaultValue = true;
							break;
						}
				}
				// AddPhonemeCheck reads this value to decide whether voice data may be sent.
				return GetBooleanValue("Omotenashi2_isVoiceDataSend", defaultValue);
			}
			set
			{
				SetBooleanValue("Omotenashi2_isVoiceDataSend", value);
			}
		}

		//Azureの発話 0:Woman 1:Man 2:Child
		public int OptionVoiceType {
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceType", 0);

			} set {

				voiceType = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceType", voiceType);
			}
		}

		//Azureの話速 0: "Normal" 1: "Slowly"
		int voiceSpeed = 0;
		public int OptionVoiceSpeed {
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceSpeed", 0);

			} set {

				voiceSpeed = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceSpeed", voiceSpeed);
			}
		}

		//Azureの発話 0:Woman 1:Man 2:Child
		int voiceTypeSolvitra = 0;
		public int OptionVoiceTypeSolvitra {
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceTypeSolvitra", 0);

			} set {

				voiceTypeSolvitra = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceTypeSolvitra", voiceTypeSolvitra);
			}
		}

		//Azureの話速 0: "Normal" 1: "Slowly"
		int voiceSpeedSolvitra = 0;
		public int OptionVoiceSpeedSolvitra {
			get {
				return PlayerPrefs.GetInt ("Omotenashi2_OptionVoiceSpeedSolvitra", 0);

			} set {

				voiceSpeedSolvitra = value;
				PlayerPrefs.SetInt ("Omotenashi2_OptionVoiceSpeedSolvitra", voiceSpeedSolvitra);
			}
		}
		/// <summary>
		/// Builds a two-character key from the voice type digit and the speed digit, then maps it
		/// to a sample resource name. Paid accounts use the SampleVoice_ set and all other accounts
		/// use the Sample...Base/Slow set.
		/// </summary>
		public string GetSampleVoiceActor()
		{
			var ret = "";

			// Example: OptionVoiceType 1 and OptionVoiceSpeed 1 give "11", which selects the
			// man/slow sample. A multi-digit value such as type 10 gives "100" and falls through
			// to the woman/normal default.
			var voiceTypeSpeed = $"{OptionVoiceType.ToString()}{OptionVoiceSpeed.ToString()}";
			// When IsSolvitraFlag is set, the separate Solvitra type and speed settings replace
			// the general ones in the key.
			if ( IsSolvitraFlag) voiceTypeSpeed = $"{OptionVoiceTypeSolvitra.ToString()}{OptionVoiceSpeedSolvitra.ToString()}";

			if ( IsPaidAccount )
			{
                switch (voiceTypeSpeed)
                {
					case "00": ret = "SampleVoice_Woman_Normal"; break;
					case "01": ret = "SampleVoice_Woman_Slowly"; break;
					case "10": ret = "SampleVoice_Man_Normal"; break;
					case "11": ret = "SampleVoice_Man_Slowly"; break;
					case "20": ret = "SampleVoice_Child_Normal"; break;
					case "21": ret = "SampleVoice_Child_Slowly"; break;
                    // Any key outside the six known pairs, such as one built from out-of-range
                    // saved values, falls back to the woman/normal sample.
                    default:
						ret = "SampleVoice_Woman_Normal"; break;
                }
			}
            else
            {
				switch (voiceTypeSpeed)
				{
					case "00": ret = "SampleWomanBase"; break;
					case "01": ret = "SampleWomanSlow"; break;
					case "10": ret = "SampleManBase"; break;
					case "11": ret = "SampleManSlow"; break;
					case "20": ret = "SampleChildBase"; break;
					case "21": ret = "SampleChildSlow"; break;
                    default:
						ret = "SampleWomanBase"; break;
                }
            }

			return ret;
		}

		// 有料アカウントかどうか
		public bool IsPaidAccount {
			// Saved through SetBooleanValue under a key with no environment prefix, so the flag is
			// shared by every connection type.
			get {
				return GetBooleanValue ("Omotenashi2_IsPaidAccount", false);
			} set {

				SetBooleanValue ("Omotenashi2_IsPaidAccount", value);
			}
		}

		bool _isSolvitraFlag;
        /// <summary>
        /// Kept in memory only, not in PlayerPrefs, so it starts as false each time a new PlayData
        /// component is created. CheckSolvitra and GetSampleVoiceActor read it.
        /// </summary>
        public bool IsSolvitraFlag {
			get
            {
				return _isSolvitraFlag;
			} set
            {
				_isSolvitraFlag = value;
            }
		}

		public bool IsDebugSolvitraFlag;

		// Whisperを利用するかどうか
		public bool IsWhisperAccount = false;

		public bool IsNoChangeScenarioChara;

		// バージョン問題
		public static bool is232 = false;

		/// <summary>
		/// Turns Application.version into one integer by packing three single digits. It accepts
		/// only the exact five-character form "d.d.d": "2.8.0" gives 2*100 + 8*10 + 0 = 280. Any
		/// other shape, such as "2.10.0", logs an error and returns -1.
		/// </summary>
		public static int GetAppVersion()
		{
			int ret = -1;

			string ver = UnityEngine.Application.version;
			Debug.Log ("Version:" + ver);


			// The length check rejects any version that has a two-digit part before the characters
			// are split.
			if (ver.Length != 5) {
				Debug.LogError ("Version 定義が異常");
			} else {
				string[] sVer = new string[5];

				sVer [0] = ver.Substring (0, 1);
				sVer [1] = ver.Substring (1, 1);
				sVer [2] = ver.Substring (2, 1);
				sVer [3] = ver.Substring (3, 1);
				sVer [4] = ver.Substring (4, 1);

				int[] iVer = new int[5];

				// Positions 1 and 3 must both be dots; positions 0, 2 and 4 must each parse as a
				// digit. Each failed check logs the same error and leaves the result at -1.
				if (".".Equals (sVer [1])) {
					if (".".Equals (sVer [3])) {
						if (int.TryParse (sVer [0], out iVer [0])) {
							if (int.TryParse (sVer [2], out iVer [2])) {
								if (int.TryParse (sVer [4], out iVer [4])) {
									// Weights of 100 and 10 give each part exactly one decimal
									// digit, so the packed values sort in version order, for
									// example 2.8.0 (280) is less than 2.9.1 (291).
									ret = (iVer [0] * 100) + (iVer [2] * 10) + iVer [4];
									Debug.Log ("Version:" + iVer [0] + " " + iVer [2] + " " + iVer [4] + ":" + ret);

								} else {
									Debug.LogError ("Version 定義が異常");
								}
							} else {
								Debug.LogError ("Version 定義が異常");
							}
						} else {
							Debug.LogError ("Version 定義が異常");
						}
					} else {
						Debug.LogError ("Version 定義が異常");
					}
				} else {
					Debug.LogError ("Version 定義が異常");
				}
			}

			return ret;
		}

		/// <summary>
		/// Same parsing and packing as GetAppVersion, but applied to the constant FIXED_APP_VER
		/// instead of the build's version string, so it currently returns 280.
		/// </summary>
		public static int GetVersion()
		{
			int ret = -1;

			string ver = PlayData.FIXED_APP_VER;
			Debug.Log ("Version:" + ver);


			if (ver.Length != 5) {
				Debug.LogError ("Version 定義が異常");
			} else {
				string[] sVer = new string[5];

				sVer [0] = ver.Substring (0, 1);
				sVer [1] = ver.Substring (1, 1);
				sVer [2] = ver.Substring (2, 1);
				sVer [3] = ver.Substring (3, 1);
				sVer [4] = ver.Substring (4, 1);

				int[] iVer = new int[5];

				if (".".Equals (sVer [1])) {
					if (".".Equals (sVer [3])) {
						if (int.TryParse (sVer [0], out iVer [0])) {
							if (int.TryParse (sVer [2], out iVer [2])) {
								if (int.TryParse (sVer [4], out iVer [4])) {
									ret = (iVer [0] * 100) + (iVer [2] * 10) + iVer [4];
									Debug.Log ("Version:" + iVer [0] + " " + iVer [2] + " " + iVer [4] + ":" + ret);

								} else {
									Debug.LogError ("Version 定義が異常");
								}
							} else {
								Debug.LogError ("Version 定義が異常");
							}
						} else {
							Debug.LogError ("Version 定義が異常");
						}
					} else {
						Debug.LogError ("Version 定義が異常");
					}
				} else {
					Debug.LogError ("Version 定義が異常");
				}
			}

			return ret;
		}



		public void SetAppVersion(int version)
		{
			// セキュリティ事項の関係上、全て保存対象とする
			PlayerPrefs.SetInt ("Omotenashi2_AppVersion", version);
		}

		public static string GetPushToken()
		{
			return "token";
		}

		int dataVersion = 0;
		/// <summary>
		/// The getter reloads the value from PlayerPrefs on every read, defaulting to 0; the field
		/// only caches the last value.
		/// </summary>
		public int DataVersion
		{
			get
			{
				dataVersion = PlayerPrefs.GetInt("Omotenashi2_DataVersion", 0);
				return dataVersion;
			}
			set
			{
				PlayerPrefs.SetInt("Omotenashi2_DataVersion", value);
				dataVersion = value;
			}
		}

		public int TermVer = 0;
		public bool isTermVer = false;

		int contractVersion = 100;
		/// <summary>
		/// Same read-through pattern as DataVersion, with a default of 100 when nothing is saved.
		/// </summary>
		public int ContractVersion
		{
			get
			{
				contractVersion = PlayerPrefs.GetInt("Omotenashi2_ContractVersion", 100);
				return contractVersion;
			}
			set
			{
				PlayerPrefs.SetInt("Omotenashi2_ContractVersion", value);
				contractVersion = value;
			}
		}

		string nickname = "";
		public string Nickname
		{
			get
			{
				return nickname;
			}
			set
			{
				nickname = value;
			}
		}

		int store_no = 1;
		/// <summary>
		/// Read-through to PlayerPrefs with a default of 1; ResetAccount writes 1 back.
		/// </summary>
		public int isStoreNo
		{
			get
			{
				store_no = PlayerPrefs.GetInt("Omotenashi2_StoreNo", 1);
				return store_no;
			}
			set
			{
				PlayerPrefs.SetInt("Omotenashi2_StoreNo", value);
				store_no = value;
			}
		}
		//ヘルプ表示用

		bool helpRedisplay = false;
		/// <summary>
		/// In organization mode (checked on Instance, not on this object) it always returns true.
		/// Otherwise it reads a per-help flag whose key ends with the number padded to two digits:
		/// 3 gives "...help_img03", while 123 stays "123".
		/// </summary>
		public bool GetHelpRedisplay(int name)
		{
			// helpRedisplay is never assigned, so this initial value is always overwritten by one
			// of the two branches below.
			bool result = helpRedisplay;

			if ( !Instance.isOrganization )
			{
				result = GetBooleanValue("Omotenashi2_help_img" + name.ToString("D2"), false);
			}
			else
            {
				result = true;
            }

			return result;
		}

		/// <summary>
		/// Writes the flag even in organization mode, but GetHelpRedisplay ignores the stored flag
		/// while isOrganization is true.
		/// </summary>
		public void SetHelpRedisplay(int name, bool data)
		{
			SetBooleanValue("Omotenashi2_help_img" + name.ToString("D2"), data);
		}

		/// <summary>
		/// Returns the key prefix for the current connection type, so login, session and account
		/// values from different server environments never overwrite each other. Any connection
		/// type not named in the switch keeps the Development prefix.
		/// </summary>
		public string GetKeyData()
		{
			string SAVE_KEY = "Omotenashi2_Dev_"; // Development

			switch (Instance.isConnectionType)
			{
				case WebApiManager.ConnectionType.Development: SAVE_KEY = "Omotenashi2_Dev_"; break;
				case WebApiManager.ConnectionType.Staging:
				case WebApiManager.ConnectionType.StagingOld: SAVE_KEY = "Omotenashi2_Stg_"; break;
				case WebApiManager.ConnectionType.Production:
				case WebApiManager.ConnectionType.ProductionOld: SAVE_KEY = "Omotenashi2_Prod_"; break;
			}

			return SAVE_KEY;
		}

        /// <summary>
        /// Returns the guild base address for the current connection type. Staging and StagingOld
        /// share one address, Production and ProductionOld share another, and unlisted types fall
        /// back to the Development address.
        /// </summary>
        public string GetGuildURL()
        {
            string GuildURL = "https://dev-gm.learning.example/"; // Development

            switch (Instance.isConnectionType)
            {
                case WebApiManager.ConnectionType.Development:
					GuildURL = "https://dev-gm.learning.example/";
					break;
                case WebApiManager.ConnectionType.Staging:
                case WebApiManager.ConnectionType.StagingOld:
					GuildURL = "https://stg-gm.learning.example/";
					break;
                case WebApiManager.ConnectionType.Production:
                case WebApiManager.ConnectionType.ProductionOld:
					GuildURL = "https://gm.learning.example/";
					break;
            }

            return GuildURL;
        }

		string loginId = "";
		/// <summary>
		/// PlayerPrefs is the primary store. When it holds an empty value, the ToolSystem.Platform
		/// preference store is consulted under the same prefixed key, and the value found there is
		/// copied back into PlayerPrefs so later reads hit the fast path.
		/// </summary>
		public string LoginId
		{
			get
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_LOGIN_ID;
				loginId = PlayerPrefs.GetString(SAVE_KEY, "");

				// An empty string counts as missing, so setting the ID to "" clears it in both
				// stores and the fallback then finds "" as well.
				if (string.IsNullOrEmpty(loginId) && ToolSystem.Platform.HasPreference(SAVE_KEY))
				{
					loginId = ToolSystem.Platform.LoadPreference(SAVE_KEY);

					PlayerPrefs.SetString(SAVE_KEY, loginId);
				}

				return loginId;
			}
			set
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_LOGIN_ID;
				// The setter writes the platform store first and PlayerPrefs second, keeping both
				// copies the same for the fallback in the getter.
				ToolSystem.Platform.SavePreference(SAVE_KEY, value);

				PlayerPrefs.SetString(SAVE_KEY, value);
				loginId = value;
				
			}
		}

        bool loginStatus = false;
        /// <summary>
        /// The platform store holds the text "1" or "0", while PlayerPrefs holds the int 1 or 0
        /// written by SetBooleanValue.
        /// </summary>
        public bool LoginStatus
        {
			get
            {
				string SAVE_KEY = GetKeyData() + SAVE_KEY_LOGIN_STATUS;
				loginStatus = GetBooleanValue(SAVE_KEY, false);

				// The fallback is used only when PlayerPrefs reports false. It tests Contains("1")
				// on the platform text and, if found, writes true back into PlayerPrefs so the
				// next read succeeds at once.
				if (!loginStatus && ToolSystem.Platform.HasPreference(SAVE_KEY) && ToolSystem.Platform.LoadPreference(SAVE_KEY).Contains("1"))
				{
					loginStatus = true;
					SetBooleanValue(SAVE_KEY, loginStatus);
				}
				return loginStatus;
            }
			set
            {
				string SAVE_KEY = GetKeyData() + SAVE_KEY_LOGIN_STATUS;
				if (value == true)
				{
					ToolSystem.Platform.SavePreference(SAVE_KEY, "1");
				}
				else
				{
					ToolSystem.Platform.SavePreference(SAVE_KEY, "0");
				}

				SetBooleanValue(SAVE_KEY, value);
				loginStatus = value;
            }
        }

		string deviceId = "";
		/// <summary>
		/// Same two-store read with copy-back as LoginId; the extra check at the end makes sure an
		/// empty or null result is always returned as "".
		/// </summary>
		public string DeviceID
		{
			get
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_DEVICE_ID;
				deviceId = PlayerPrefs.GetString(SAVE_KEY, "");

				if (string.IsNullOrEmpty(deviceId) && ToolSystem.Platform.HasPreference(SAVE_KEY))
				{
					deviceId = ToolSystem.Platform.LoadPreference(SAVE_KEY);

					PlayerPrefs.SetString(SAVE_KEY, deviceId);
				}

				if (!string.IsNullOrEmpty(deviceId))
				{
					return deviceId;
				}

				return "";
			}
			set
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_DEVICE_ID;
				ToolSystem.Platform.SavePreference(SAVE_KEY, value);

				PlayerPrefs.SetString(SAVE_KEY, value);
				deviceId = value;
			}
		}

		string isLoginAccountType = "";
		/// <summary>
		/// If neither store holds a value, the getter writes LoginAccountType.None as text into
		/// PlayerPrefs, so later reads return "None" instead of an empty string. IsDedicatedAccount
		/// compares against these enum names.
		/// </summary>
		public string IsLoginAccountType
		{
			get
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_IS_LOGIN_ACOUNT_TYPE;
				isLoginAccountType = PlayerPrefs.GetString(SAVE_KEY, "");
				if (string.IsNullOrEmpty(isLoginAccountType))
				{
					if (ToolSystem.Platform.HasPreference(SAVE_KEY))
					{
						isLoginAccountType = ToolSystem.Platform.LoadPreference(SAVE_KEY);

						PlayerPrefs.SetString(SAVE_KEY, isLoginAccountType);
					}
					else
					{
						// The default is written only to PlayerPrefs, not to the platform store.
						PlayerPrefs.SetString(SAVE_KEY, LoginAccountType.None.ToString());
						isLoginAccountType = LoginAccountType.None.ToString();
					}
				}
				return isLoginAccountType;
			}
			set
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_IS_LOGIN_ACOUNT_TYPE;
				ToolSystem.Platform.SavePreference(SAVE_KEY, value);



				PlayerPrefs.SetString(SAVE_KEY, value);
				isLoginAccountType = value;
			}
		}

		bool isLoginID_PW = false;
		/// <summary>
		/// The getter reads only PlayerPrefs, where any nonzero int means true.
		/// </summary>
		public bool IsLoginID_PW
		{
			get
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_IS_LOGIN_ID_PW;
				isLoginID_PW = PlayerPrefs.GetInt(SAVE_KEY, 0) == 0 ? false : true;
				return isLoginID_PW;
			}
			set
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_IS_LOGIN_ID_PW;

				// The platform store receives the bool as text ("True" or "False"), while
				// PlayerPrefs receives 1 or 0. Nothing in this class reads the platform copy.
				ToolSystem.Platform.SavePreference(SAVE_KEY, value.ToString());

				PlayerPrefs.SetInt(SAVE_KEY, value == false ? 0 : 1);
				isLoginID_PW = value;
			}
		}

		string sessionId = "";
        /// <summary>
        /// Stored per environment in PlayerPrefs only, with no platform-store copy; it reads as ""
        /// when never set.
        /// </summary>
        public string SessionId
        {
			get
            {
				string SAVE_KEY = GetKeyData() + SAVE_KEY_SESSION_ID;
				sessionId = PlayerPrefs.GetString(SAVE_KEY, "");
				return sessionId;
            }
			set
            {
				string SAVE_KEY = GetKeyData() + SAVE_KEY_SESSION_ID;
				PlayerPrefs.SetString(SAVE_KEY, value);
				sessionId = value;
			}
        }

		//メール機能での団体ID
		int _mailOrganizationID = 0;
		/// <summary>
		/// Read-through to PlayerPrefs with a default of 0, under the per-environment prefix.
		/// </summary>
		public int MailOrganizationID
        {
			get
            {
				string SAVE_KEY = GetKeyData() + SAVE_KEY_MAIL_ORGANIZATIONID;
				_mailOrganizationID = PlayerPrefs.GetInt(SAVE_KEY, 0);
				return _mailOrganizationID;
            }
			set
            {
				string SAVE_KEY = GetKeyData() + SAVE_KEY_MAIL_ORGANIZATIONID;
				PlayerPrefs.SetInt(SAVE_KEY, value);
				_mailOrganizationID = value;
            }
        }

		string _mailOrganizationName = "";
		/// <summary>
		/// Same two-store read with copy-back as LoginId, stored under the environment prefix.
		/// </summary>
		public string MailOrganizationName
		{
			get
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_MAIL_ORGANIZATIONNAME;
				_mailOrganizationName = PlayerPrefs.GetString(SAVE_KEY, "");
				if (string.IsNullOrEmpty(_mailOrganizationName) && ToolSystem.Platform.HasPreference(SAVE_KEY))
				{
					_mailOrganizationName = ToolSystem.Platform.LoadPreference(SAVE_KEY);

					PlayerPrefs.SetString(SAVE_KEY, _mailOrganizationName);
				}

				return _mailOrganizationName;
			}
			set
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_MAIL_ORGANIZATIONNAME;
				ToolSystem.Platform.SavePreference(SAVE_KEY, value);

				PlayerPrefs.SetString(SAVE_KEY, value);
				_mailOrganizationName = value;
			}
		}

		public bool isLogOutFlow;
		public WebApiManager.AccountLoginResponse accountLoginResponseData;
		public bool isAccountConfirmDedicatedTerminal;
		public int accountConfirmOrganizationID;
		public string saveForLater_ID = "";
		public string saveForLater_PW = "";
		public string accountConfirmOrganizationName = "";

		/// <summary>
		/// ロストアカウント対応
		/// 個人アカウント→団体アカウントのログイン遷移データ
		/// 個人アカウントからのログアウト時に解除
		/// </summary>
		public bool GeneralModeControlFlag
        {
			get
            {
				// The key carries the environment prefix, so each server environment keeps its own
				// flag; it defaults to false when no value is saved.
				return GetBooleanValue(GetKeyData() + SAVE_KEY_GENERAL_MODE_CONTROL_FLAG, false);
            }
			set
            {
				SetBooleanValue(GetKeyData() + SAVE_KEY_GENERAL_MODE_CONTROL_FLAG, value);
            }
        }

        /// <summary>
		/// Azure音声認識モデルKJE
		/// 音声認識モデルの選択
		/// </summary>
		public bool KJEAcousticModelControlFlag
		{
			get
			{
				// Same per-environment boolean storage as GeneralModeControlFlag, defaulting to
				// false.
				return GetBooleanValue(GetKeyData() + SAVE_KEY_KJE_ACOUSTIC_MODEL_CONTROL_FLAG, false);
			}
			set
			{
				SetBooleanValue(GetKeyData() + SAVE_KEY_KJE_ACOUSTIC_MODEL_CONTROL_FLAG, value);
			}
		}

        /// <summary>
        /// アカウントのGeneralModeControlFlagが存在しているかのどうか
        /// </summary>
        public bool IsGeneralModeControlFlagKey()
        {
            // Checks whether the key exists at all, which tells "never saved" apart from "saved as
            // false"; GetBooleanValue cannot make that difference because it returns the default
            // for a missing key.
            return PlayerPrefs.HasKey(GetKeyData() + SAVE_KEY_GENERAL_MODE_CONTROL_FLAG);
        }

        #region ご利用者発話用文字列置換え
        /// <summary>
        /// Keys are placeholder tokens found in expected answer text;
        /// ConvertUserSpeekingConstString replaces each one with its display string. Both the
        /// negative and the failed token map to the same unrecognizable-answer text.
        /// </summary>
        public static Dictionary<string, string> UserSpeekingConstStringDictionary = new Dictionary<string, string>()
		{
			{ "_NEGATIVE_", DefineText.ANSWER_TEXT_UNRECOGNIZABLE  },
			{ "_FAILED_", DefineText.ANSWER_TEXT_UNRECOGNIZABLE  },
			{ "_HOWOFTEN_", "（どのくらい）"},
			{ "_HWTIME_", "（宿題をする時間）"},
			{ "_BREAKFTIME_", "（朝食の時間）"},
			{ "_BEDTIME_", "（寝る時間）"},
			{ "_SHEHE_", "（彼、彼女）"},
			{ "_NUMBER_", "（数字）"},
			{ "_TIME_", "（時間）"},
			{ "_YEARS_", "（年）"},
			{ "_PLACE_", "（場所）"},
			{ "_NAME_", "（名前）"}
		};
		#endregion
		/// <summary>
		/// Holds display names for the SayItType members; it has no entry for SayItType.Non, so
		/// indexing with Non throws KeyNotFoundException.
		/// </summary>
		public static Dictionary<PlayData.SayItType, string> SayItNameDictionary = new Dictionary<SayItType, string>()
		{
			{ PlayData.SayItType.WhatsThis, "What's this" },
			{ PlayData.SayItType.Numbers, "Numbers" },
			{ PlayData.SayItType.Pronunciation, "Pronunciation" },
			{ PlayData.SayItType.GiveExamples, "GiveExamples" },
			{ PlayData.SayItType.TranslateWords, "TranslateWords" },
			{ PlayData.SayItType.TranslateSentences, "TranslateSentences" },
			{ PlayData.SayItType.TOEICQuiz, "TOEIC Quiz" },
			{ PlayData.SayItType.DescribeThePictures, "DescribeThePictures" }
		};

		/// <summary>
		/// ご利用者発話用の文字列に置換え
		/// </summary>
		public static string ConvertUserSpeekingConstString(string text)
		{
			// Null or empty input is returned unchanged. Otherwise each dictionary key is applied
			// in turn as a case-insensitive regular-expression replacement, so "_name_" is
			// replaced the same way as "_NAME_".
			string returnString = text;
			if (!string.IsNullOrEmpty(returnString))
			{
				foreach (string key in UserSpeekingConstStringDictionary.Keys)
				{
					//大文字小文字を区別しない
					returnString = Regex.Replace(returnString, key, UserSpeekingConstStringDictionary[key], RegexOptions.IgnoreCase);
				}
			}

			return returnString;
		}

		bool deleteQRCodeExecuteFlag;
		public bool DeleteQRCodeExecuteFlag
        {
			get
            {
				return deleteQRCodeExecuteFlag;
            }
			set
            {
				deleteQRCodeExecuteFlag = value;
            }
        }

		private ApiData apiData = null;
		/// <summary>
		/// Created on first access and kept for the lifetime of this component; nothing in this
		/// class replaces or clears it.
		/// </summary>
		public ApiData isApiData
		{
			get
			{
				if (apiData == null) apiData = new ApiData();
				return apiData;
			}
		}

		string userCode = "";
		/// <summary>
		/// Falls back to the platform store like LoginId, but does not copy the fallback value back
		/// into PlayerPrefs, so every read with an empty PlayerPrefs value queries the platform
		/// store again.
		/// </summary>
		public string UserCode
		{
			get
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_USER_CODE;
				userCode = PlayerPrefs.GetString(SAVE_KEY, "");

				if (string.IsNullOrEmpty(userCode) && ToolSystem.Platform.HasPreference(SAVE_KEY))
				{
					userCode = ToolSystem.Platform.LoadPreference(SAVE_KEY);
				}

				return userCode;
			}
			set
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_USER_CODE;
				ToolSystem.Platform.SavePreference(SAVE_KEY, value);

				PlayerPrefs.SetString(SAVE_KEY, value);
				userCode = value;
			}
		}

		string organizationCode = "";
		/// <summary>
		/// Same fallback without copy-back as UserCode. An empty result makes IsDedicatedAccount
		/// move on to its later checks.
		/// </summary>
		public string OrganizationCode
		{
			get
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_ORGANIZATION_CODE;
				organizationCode = PlayerPrefs.GetString(SAVE_KEY, "");

				if (string.IsNullOrEmpty(organizationCode) && ToolSystem.Platform.HasPreference(SAVE_KEY))
				{
					organizationCode = ToolSystem.Platform.LoadPreference(SAVE_KEY);
				}

				return organizationCode;
			}
			set
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_ORGANIZATION_CODE;
				ToolSystem.Platform.SavePreference(SAVE_KEY, value);

				PlayerPrefs.SetString(SAVE_KEY, value);
				organizationCode = value;
			}
		}

		int organizationNewQR = 0;
		/// <summary>
		/// Read-through to PlayerPrefs with a default of 0, kept per environment.
		/// </summary>
		public int OrganizationNewQR
		{
			get
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_ORGANIZATION_NEW_QR;
				organizationNewQR = PlayerPrefs.GetInt(SAVE_KEY, 0);
				return organizationNewQR;
			}
			set
			{
				string SAVE_KEY = GetKeyData() + SAVE_KEY_ORGANIZATION_NEW_QR;
				PlayerPrefs.SetInt(SAVE_KEY, value);
				organizationNewQR = value;
			}
		}

		public string affilationCode = "";

		#region 団体ログイン情報
		public bool bLoginCheck;
		public bool bChangeMaterialScene;
		public bool bRegistrationScene;
		public QRReaderController.ReadResult isQRReaderControllerReadResult;
		public bool SolvitraQRReaderSchoolFlag;
		public string SolvitraQRReaderOrganizationName = "";
		public string SolvitraQRReaderAffiliationName = "";
		public string isQRCodeLoginID = "";
		public OrganizationRegistController.TitleType isOrganizationRegistControllerTitleType;
		public WebApiManager.OrganizationLoginResponse isOrganizationLoginResponse;
		public WebApiManager.OrganizationLoginResponse2 isOrganizationLoginResponse2;
		public WebApiManager.OrganizationLoginAddUnitListResponse isOrganizationLoginAddUnitListResponse;
		public WebApiManager.OrganizationLoginAddUnitListResponse2 isOrganizationLoginAddUnitListResponse2;
		public List<WebApiManager.OrganizationLoginAddUnitListResponse.TeachingMaterialClass> teachingMaterials = new List<WebApiManager.OrganizationLoginAddUnitListResponse.TeachingMaterialClass>();
		public bool isOrganization;
		public int isAffiliationID;
		public int isOrganizationID;
		public int isTeachingMaterialsID;
		public int isContentID;
		public int fontID;
		public int continuationTeachingMaterialsId;
		public int continuationUnitId;
		public int continuationContentsId;
		public string teachingMaterialName;
		public string affiliationName;
		public List<WebApiManager.HomeShopResponse.NotificationData> notificationDataList;
		public int unitID;
		#endregion

		/// <summary>
		/// 所属組織の所属Id
		/// 所属組織切替に使用する
		/// </summary>
		int currentAffiliationID = -1;
		/// <summary>
		/// Key has no environment prefix. It reads as 0 when nothing is saved, while ResetAccount
		/// stores -1, so callers see 0 before any login but -1 after a reset.
		/// </summary>
		public int CurrentAffiliationID
		{
			get
			{
				currentAffiliationID = PlayerPrefs.GetInt("Omotenashi2_CurrentAffiliationID", 0);
				return currentAffiliationID;
			}
			set
			{
				PlayerPrefs.SetInt("Omotenashi2_CurrentAffiliationID", value);
				currentAffiliationID = value;
			}
		}

		/// <summary>
		/// QRスキャンとログイン応答の情報を初期化する
		/// </summary>
		public void InitOrganization()
        {
			// Drops the QR result and both login responses, and replaces the static play-game info
			// with a new object, which discards the current lesson selection. GameResult is not
			// touched.
			isQRReaderControllerReadResult = null;
			isOrganizationLoginResponse = null;
			accountLoginResponseData = null;
			m_playGameInfo = new PlayGameInfo();
		}

		bool isForcedInput = true;
		public bool IsForcedInput
		{
			get
			{
				return isForcedInput;
			}
			set
			{
				isForcedInput = value;
			}
		}

		//顧客情報問い合わせ使用
		public readonly string MAIL_TEMPLATE = "以下ご確認ください。" + System.Environment.NewLine
										   + "・「お問い合わせの内容」をできるだけ詳細にご記入ください" + System.Environment.NewLine
										   + "・下記に記載されております「お客様の情報」は消さないでください" + System.Environment.NewLine
										   + "・「support @learning.example」よりメールの返信をさせていただきます" + System.Environment.NewLine
										   + "・メールのセキュリティ設定や迷惑メール対策により、返信が正しく届かない場合があります" + System.Environment.NewLine
										   + "・ ドメイン「@learning.example」のメールを受信できるように、迷惑メール設定から解除、もしくは受信設定をお願いします";


		int userID = 1;

		/// <summary>
		/// In memory only; it starts at 1 and is not saved.
		/// </summary>
		public int UserID { set { userID = value; } get { return userID; } }


		int voiceMaxCacheSize = 51200;

		bool isDebugUseMp3 = true;

		public bool IsDebugUseMp3
		{
			get
			{
				return isDebugUseMp3;
			}
			set
			{
				isDebugUseMp3 = value;
			}
		}

		string _accountID = "";
		/// <summary>
		/// Per-environment PlayerPrefs string read on every access; ResetAccount clears it.
		/// </summary>
		public string SaveAccountID
		{
			get
			{
				_accountID = PlayerPrefs.GetString(GetKeyData() + "TelvoRa_AccountID", "");
				return _accountID;
			}
			set
			{
				PlayerPrefs.SetString(GetKeyData() + "TelvoRa_AccountID", value);
				_accountID = value;
			}
		}

		string _generalPW = "";
		public string SaveAccountPW
		{
			get
			{
				_generalPW = PlayerPrefs.GetString(GetKeyData() + "TelvoRa_PW", "");
				return _generalPW;
			}
			set
			{
				PlayerPrefs.SetString(GetKeyData() + "TelvoRa_PW", value);
				_generalPW = value;
			}
		}

		ulong _generalUserID = 0;
		/// <summary>
		/// Saved as decimal text under a key with no environment prefix, because PlayerPrefs has no
		/// ulong type.
		/// </summary>
		public ulong GeneralUserID
		{
			set
			{
				PlayerPrefs.SetString("TelvoRa_GeneralUserID", "" + value);
				_generalUserID = value;
			}
			get
			{
				// ulong.Parse throws a FormatException if the saved text is not a valid unsigned
				// number, for example an empty string written by other code.
				_generalUserID = ulong.Parse(PlayerPrefs.GetString("TelvoRa_GeneralUserID", "0"));
				return _generalUserID;
			}
		}

		public string AccountID = "";
		public string AccountPW = "";

		public bool IsLoginIrregular;

		/// <summary>
		/// Booleans are saved as the int 1 or 0, because PlayerPrefs has no bool type;
		/// GetBooleanValue reads them back.
		/// </summary>
		public static void SetBooleanValue(string key, bool valueBool)
		{
			if (valueBool)
			{
				PlayerPrefs.SetInt(key, 1);
			}
			else
			{
				PlayerPrefs.SetInt(key, 0);
			}
		}

		/// <summary>
		/// Converts the bool default to 1 or 0 so PlayerPrefs.GetInt returns it for a missing key.
		/// Any stored value other than 0 reads as true, so 2 or -1 also count as true.
		/// </summary>
		public static bool GetBooleanValue(string key, bool defaultValue)
		{
			bool ret = defaultValue;

			int iDefaultValue = 0;
			if (defaultValue) iDefaultValue = 1;

			if (PlayerPrefs.GetInt(key, iDefaultValue) == 0)
			{
				ret = false;
			}
			else
			{
				ret = true;
			}

			return ret;
		}

		WebApiManager.ConnectionType connectionType = WebApiManager.ConnectionType.Production;
		/// <summary>
		/// Starts at Production. It drives the GetKeyData prefix, the GetGuildURL address and the
		/// isVoiceDataSend default, so changing it after login makes every prefixed account
		/// property read a different set of keys.
		/// </summary>
		public WebApiManager.ConnectionType isConnectionType
		{
			get
			{
				return connectionType;
			}
			set
			{
				connectionType = value;
			}
		}

		/// <summary>
		/// The getter reads the per-environment PlayerPrefs value, where any nonzero int means
		/// true; the iAP field written by the setter is not read here.
		/// </summary>
		public bool isIAP
		{
			set
			{
				iAP = value;
				PlayerPrefs.SetInt(GetKeyData() + SAVE_KEY_IAP, value == true ? 1 : 0);
			}

			get
			{
				return PlayerPrefs.GetInt(GetKeyData() + SAVE_KEY_IAP, 0) == 0 ? false : true;
			}
		}

		bool iAP = false;

		public DateTime? m_dateIapExpire = null;


		bool iAPInitRun = false;
		public bool isIAPInitRun
		{
			get
			{
				return iAPInitRun;
			}
			set
			{
				iAPInitRun = value;
			}
		}

		public enum IAPRunStatus
        {
			non = 0,
			Start,
			Server
		}

		// 課金アイテムのアイテムID（バッテリー充電器 S/M/L）
		public enum IapItem
		{
			LimitedBattery = 10010,
			LimitedChargerV = 10020,
			LimitedChargerGoldParchase = 10030,
		}

		/// <summary>
		/// Maps the enum to a fixed int for PlayerPrefs: non 0, Start 1, Server 2. On read, any
		/// other stored number maps back to non.
		/// </summary>
		public IAPRunStatus isIAPRun
		{
			set
			{
				int iRun = 0;
				switch ( value )
                {
					case IAPRunStatus.non:		iRun = 0; break;
					case IAPRunStatus.Start:	iRun = 1; break;
					case IAPRunStatus.Server:	iRun = 2; break;
					default: iRun = 0; break;
                }

				PlayerPrefs.SetInt("Omotenashi2_isIAPRun", iRun);
			}

			get
			{
				IAPRunStatus iap = IAPRunStatus.non;

				switch( PlayerPrefs.GetInt("Omotenashi2_isIAPRun", 0)) 
				{
					case 0: iap = IAPRunStatus.non; break;
					case 1: iap = IAPRunStatus.Start; break;
					case 2: iap = IAPRunStatus.Server; break;
					default: iap = IAPRunStatus.non; break;
				}

				return iap;
			}
		}

        /// <summary>
        /// Payload and signature strings are kept in PlayerPrefs under keys with no environment
        /// prefix; ResetAccount clears both to "".
        /// </summary>
        public string isIAPPayload
        {
			set { PlayerPrefs.SetString("Omotenashi2_StorePay", value); }
			get { return PlayerPrefs.GetString("Omotenashi2_StorePay", ""); }

		}

		public string isIAPSignature
		{
			set { PlayerPrefs.SetString("Omotenashi2_StoreSig", value); }
			get { return PlayerPrefs.GetString("Omotenashi2_StoreSig", ""); }
		}

        public bool isVoiceText = false;

        int m_phonemeSendProbability;
        public int PhonemeSendProbability
        {
            get
            {
                return m_phonemeSendProbability;
            }
            set
            {
                m_phonemeSendProbability = value;
            }
        }

        // ログインアカウントの種類
        public enum LoginAccountType
		{
		  None = 0,
		  General = 1,
		  SharedTerminalPersonal = 2,
		  SharedTerminalNoPersonal = 3,
		  DedicatedTerminal = 4,
		  SharedTerminalPersonalOLD = 5,
		}

		// 並び替えの種類
		public enum SortType
		{
			DEFAULT = 0,
			RARITY_ASC=1,
			RARITY_DESC = 2,
			POSSESSION_ASC = 3,
			POSSESSION_DESC = 4
		}

		public int ContainmentPoint { get; set; }
		int material = 0;
		public int isMaterial
		{
			get
			{
				return material;
			}
			set
			{
				material = value;
			}
		}

		int nice = 0;
		public int isNice
		{
			get
			{
				return nice;
			}
			set
			{
				nice = value;
			}
		}

		string store_name = "お店1";
		public string isStoreName
		{
			get
			{
				return store_name;
			}
			set
			{
				store_name = value;
			}
		}
		int store_extension = 0;
		public int isStoreExtension
		{
			get
			{
				return store_extension;
			}
			set
			{
				store_extension = value;
			}
		}
		int store_possession = 1;
		public int isStorePossession
		{
			get
			{
				return store_possession;
			}
			set
			{
				store_possession = value;
			}
		}

		Item userIcon = new Item();

		public Item isUserIcon
		{
			get
			{
				return userIcon;
			}
			set
			{
				userIcon = value;
			}
		}

		public string tempPassword = "";

		#region スタンプ機能
		public PlayData.Category isPageTop = PlayData.Category.Non;
		#endregion

		#region アナリティクス
		public Statistics statistics = new Statistics();
		public List<Statistics> statisticsList = new List<Statistics>();


		public bool isCharLockCheck = true;

		public float isOrgTextSpeedRate = 1.8f;

		public float isOrgTextWaitDeltaTime = 2f;

		bool isMaterialAddSnackBar = false;

		public bool IsMaterialAddSnackBar
		{
			get
			{
				return isMaterialAddSnackBar;
			}
			set
			{
				isMaterialAddSnackBar = value;
			}
		}

		string playerName = "";
		public string isPlayerName
		{
			get
			{
				return playerName;
			}
			set
			{
				playerName = value;
			}
		}

		int level = 1;
		public int isLevel
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		int stamina = 10;
		public int isStamina
		{
			get
			{
				return stamina;
			}
			set
			{
				stamina = value;
			}
		}

		int staminaMax = 10;
		public int isStaminaMax
		{
			get
			{
				return staminaMax;
			}
			set
			{
				staminaMax = value;
			}
		}

		int lastStaminaTimestamp;
		/// <summary>
		/// Write-only. Besides keeping the raw value, it converts it through
		/// Utility.GetLocalDateTime into lastBatteryDateTime, which is the reference time Update
		/// and StaminaCalculation measure from.
		/// </summary>
		public int isLastStaminaTimestamp
		{
			set
			{
				lastStaminaTimestamp = value;
				lastBatteryDateTime = Utility.GetLocalDateTime(lastStaminaTimestamp);
			}
		}

		DateTime lastBatteryDateTime;
		/// <summary>
		/// Update and StaminaCalculation both move this time forward after restoring stamina.
		/// </summary>
		public DateTime isLastBatteryDateTime
		{
			get
			{
				return lastBatteryDateTime;
			}
			set
			{
				lastBatteryDateTime = value;
			}
		}

		int exp = 0;
		public int isExp
		{
			get
			{
				return exp;
			}
			set
			{
				exp = value;
			}
		}

		int expMax = 0;
		public int isExpMax
		{
			get
			{
				return expMax;
			}
			set
			{
				expMax = value;
			}
		}

		int money = 0;
		public int isMoney
		{
			get
			{
				return money;
			}
			set
			{
				money = value;
			}
		}

		int last_notice_id = 0;
		public int LastNoticeID
		{
			get
			{
				last_notice_id = PlayerPrefs.GetInt("Omotenashi2_LastNoticeID", 0);
				return last_notice_id;
			}
			set
			{
				PlayerPrefs.SetInt("Omotenashi2_LastNoticeID", value);
				last_notice_id = value;
			}
		}

		//録音フォルダのリミット
		public int VoiceMaxCacheSize
		{
			get
			{
				int iMaxCache = PlayerPrefs.GetInt("Omotenashi2_VoiceMaxCache", voiceMaxCacheSize);
				voiceMaxCacheSize = iMaxCache;
				return voiceMaxCacheSize;
			}
			set
			{
				PlayerPrefs.SetInt("Omotenashi2_VoiceMaxCache", value);
				voiceMaxCacheSize = value;
			}
		}

		//録音フォルダのリミットMB
		public int VoiceMaxCacheSizeMB
		{
			get
			{
				int iMaxCache = PlayerPrefs.GetInt("Omotenashi2_VoiceMaxCache", voiceMaxCacheSize);
				voiceMaxCacheSize = iMaxCache;
				return iMaxCache / 1024;
			}
			set
			{
				PlayerPrefs.SetInt("Omotenashi2_VoiceMaxCache", value * 1024);
				voiceMaxCacheSize = value * 1024;
			}
		}

		#endregion

        #region 学習プレイのステージ案

        /// <summary>
        /// In debug builds only, adds a half-transparent button to the letterbox canvas that opens
        /// the voice-level edit prefab, passing both callbacks on to its Init.
        /// </summary>
        public void DebugJuliusVoiceLevelEdit(Action open_callback, Action close_callback)
		{
			if (!isDebugBuild) return;
			RectTransform button = InterfaceButton.Make("JuliusVoiceLevelDebugButton", InterfaceRectTransformType.UpperLeft, new Vector2(50, -250), new Vector2(100, 100), "VoiceLevel\nEdit");
			// GameObject.Find returns null when the path is absent, so calling this in a scene
			// without uGuiCanvas/Main/LetterBox throws at this line.
			button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
			button.SetAsLastSibling();

			button.gameObject.GetComponent<Button>().onClick.AddListener
			(
				() =>
				{
					// The prefab is loaded from Resources and instantiated again on every click,
					// so repeated clicks stack several editors.
					GameObject result = UnityEngine.Object.Instantiate((GameObject)UnityEngine.Resources.Load("Debug/Prefabs/DebugJuliusVoiceLevelEdit"));
					result.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
					result.GetComponent<DebugJuliusVoiceLevelEdit>().Init(open_callback, close_callback);
				}
			);

			// Adding a CanvasGroup at alpha 0.5 makes the button half-transparent.
			button.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
		}

		/// <summary>
		/// Debug-build only. It remembers the position for other code, creates a button whose label
		/// shows the current ON/OFF state, and toggles isDebugAzureTTSLog on each click.
		/// </summary>
		public void DebugAzureTTSLogButton(Vector2 position)
        {
			if (!isDebugBuild) return;

			debugAzureTTSLogPosition = position;

			RectTransform button = InterfaceButton.Make("AzureTTSDebugButton", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 100), "AzureTTS\nLog" + (isDebugAzureTTSLog ? ":ON" : ":OFF"));
			button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
			button.SetAsLastSibling();

			button.gameObject.GetComponent<Button>().onClick.AddListener
			(
				() =>
				{
					// Only the flag and the label change here; anything that writes the TTS log
					// must check isDebugAzureTTSLog itself.
					isDebugAzureTTSLog = !isDebugAzureTTSLog;
					(button.transform.Find("Text")).gameObject.GetComponent<Text>().text = "AzureTTS\nLog" + (isDebugAzureTTSLog ? ":ON" : ":OFF");
                }
			);

			button.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
		}

		/// <summary>
		/// Debug-build only toggle for isDebugWhisperLog that also shows or hides the on-screen
		/// Whisper log object through SetActiveWhisperLog.
		/// </summary>
		public void DebugWhisperLogButton(Vector2 position)
		{
			if (!isDebugBuild) return;

			RectTransform button = InterfaceButton.Make("WhisperDebugButton", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 100), "Whisper\nLog" + (isDebugWhisperLog ? ":ON" : ":OFF"));
			button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
			button.SetAsLastSibling();

			button.gameObject.GetComponent<Button>().onClick.AddListener
			(
				() =>
				{
					isDebugWhisperLog = !isDebugWhisperLog;
					SetActiveWhisperLog(isDebugWhisperLog);
					(button.transform.Find("Text")).gameObject.GetComponent<Text>().text = "Whisper\nLog" + (isDebugWhisperLog ? ":ON" : ":OFF");
				}
			);

			button.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
		}

		/// <summary>
		/// Does nothing when the WhisperLog object is missing, so toggling the button before the
		/// log exists changes only the flag.
		/// </summary>
		private void SetActiveWhisperLog(bool isActive)
        {
			if( isDebugBuild && GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog") != null)
            {
				GameObject.Find("uGuiCanvas/Main/LetterBox/WhisperLog").SetActive(isActive);
			}
        }

		public Vector2 debugVoiceLogPosition = new Vector2(0, 0);
		/// <summary>
		/// Debug-build only toggle for isDebugVoiceLog. logPosition is stored only when it differs
		/// from the zero vector, so an explicit (0, 0) cannot be set through this call.
		/// </summary>
		public void DebugVoiceLogButton(Vector2 buttonPosition, Vector2 logPosition = default(Vector2))
		{
			if (!isDebugBuild) return;

			// default(Vector2) doubles as "not supplied", so the earlier debugVoiceLogPosition is
			// kept.
			if( logPosition != default(Vector2))
            {
				debugVoiceLogPosition = logPosition;
            }

			RectTransform button = InterfaceButton.Make("VoiceDebugButton", InterfaceRectTransformType.UpperLeft, buttonPosition, new Vector2(100, 100), "Voice\nLog" + (isDebugVoiceLog ? ":ON" : ":OFF"));
			button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
			button.SetAsLastSibling();

			button.gameObject.GetComponent<Button>().onClick.AddListener
			(
				() =>
				{
					isDebugVoiceLog = !isDebugVoiceLog;
					SetShowVoiceDebugLog(isDebugVoiceLog);

					(button.transform.Find("Text")).gameObject.GetComponent<Text>().text = "Voice\nLog" + (isDebugVoiceLog ? ":ON" : ":OFF");
				}
			);

			button.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
		}

		private void SetShowVoiceDebugLog(bool isActive)
		{
			if (isDebugBuild && GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceDebugLog") != null)
			{
				GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceDebugLog").SetActive(isActive);
			}
		}

		/// <summary>
		/// Debug-build only toggle for isDebugVoiceCacheLog. Unlike the other log buttons, it
		/// applies the current state once when the button is created, not only on click.
		/// </summary>
		public void DebugVoiceCacheLogButton(Vector2 position)
		{
			if (!isDebugBuild) return;

			RectTransform button = InterfaceButton.Make("VoiceCacheDebugButton", InterfaceRectTransformType.UpperLeft, position, new Vector2(100, 100), "VoiceCache\nLog" + (isDebugVoiceCacheLog ? ":ON" : ":OFF"));
			button.SetParent(GameObject.Find("uGuiCanvas/Main/LetterBox").transform, false);
			button.SetAsLastSibling();

			// Runs before the click handler is attached, so an existing cache log is shown or
			// hidden to match the flag, or the log is built if none exists.
			SetShowVoiceCacheLog(isDebugVoiceCacheLog);

			button.gameObject.GetComponent<Button>().onClick.AddListener
			(
				() =>
				{
					isDebugVoiceCacheLog = !isDebugVoiceCacheLog;
					SetShowVoiceCacheLog(isDebugVoiceCacheLog);

					(button.transform.Find("Text")).gameObject.GetComponent<Text>().text = "VoiceCache\nLog" + (isDebugVoiceCacheLog ? ":ON" : ":OFF");
				}
			);

			button.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
		}

		/// <summary>
		/// If the VoiceCacheLog object exists, it is shown or hidden. Otherwise
		/// VoiceSaveCapacityManager.VoiceCacheDebugLogUpdate is called with null and empty
		/// arguments, whatever isActive is.
		/// </summary>
		private void SetShowVoiceCacheLog(bool isActive)
		{
			if (isDebugBuild)
			{

				if (GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceCacheLog") != null)
				{
					GameObject.Find("uGuiCanvas/Main/LetterBox/VoiceCacheLog").SetActive(isActive);
				}
				else
				{
					//ログが表示されていない場合は、キャッシュログを更新する
					VoiceSaveCapacityManager.VoiceCacheDebugLogUpdate(null, "", "");

				}
			}
		}

		public enum MiniGameType
        {
			Phonics = 1,
			Sentence,
			Lightning,
			Non
		}
		public enum QuestGenre
		{
			FoodDrinks = 1,
			Traveling,
			Emergency,
			Shopping,
			Fashion,
			Hobby,
			Communication,
			Transportation,
			Non
		}

		public enum SayItType
		{
			WhatsThis = 1,
			Numbers,
			Pronunciation,
			GiveExamples,
			TranslateWords,
			TranslateSentences,
			TOEICQuiz,
			DescribeThePictures,
			Non
		}

		public enum SayItMode
		{
			Quiz = 1,
			Check,
			Repeat,
			Non
		}

		/// <summary>
		/// GetCharName matches text against these member names through ToString, so renaming a
		/// member changes which strings are recognized. Numbering starts at 1, so 0 is not a named
		/// character.
		/// </summary>
		public enum Character
		{
			Alicia = 1,
			Ralph,
			Lindsey,
			Daniel,
			Ted,
			Emmy,
			John,
			Geppetto,
			Non
		}
		// ゲームのパターン
		public enum Category
		{
			Quest = 0,
			Story,
			Training,
			MiniGame,
			Special,
			Guild,
			SceneJump,
			Non
		}
		
		public enum TrainingType
		{
			SayIt = 1,
			SpeachTraining,
			MiniLesson,
			RolePlay,
			Non
		}
		
		public enum SpecialType
		{
			TouristInformation = 1,
			Collaboration,
			Non
		}

		///<summary>発話トレーニングのジャンル</summary>
		public enum SpeachTrainingType
		{
			Repeat = 1,
			Shadowing,
			Check,
			Non
		}

		///<summary>RolePlayのジャンル</summary>
		public enum RolePlayType
		{
			Interview = 1,
			JobTrial,
			SpeakingCheck,
			OPPT,
			Non
		}

		/// <summary>
		/// Reads and writes the static m_playGameInfo, so the value is replaced whenever
		/// InitOrganization assigns a new PlayGameInfo.
		/// </summary>
		public LPT LPTMode
        {
			set { m_playGameInfo.lptMode = value; }
			get { return m_playGameInfo.lptMode; }
        }



		#endregion


		/// <summary>
		/// Must stay in the five-character "d.d.d" form, or GetVersion logs an error and returns
		/// -1.
		/// </summary>
		const string FIXED_APP_VER = "2.8.0";
		/// <summary>
		/// ゲームを開始した段階で新規で作成し、ゲーム中の情報を保存しておきます
		/// ゲーム中にゲームが継続するかどうかと言った判定に使われます
		/// </summary>

		private static PlayGameInfo m_playGameInfo = new PlayGameInfo();
		/// <summary>
		/// Returns the static object, so every caller shares it; InitOrganization replaces it, so
		/// keeping an old reference across that call leaves stale data.
		/// </summary>
		public PlayGameInfo PlayGameInfo
		{
			get
			{
				return m_playGameInfo;
			}
		}

		/// <summary>
		/// Reads smallItem.id without a null check, so it throws if no small item has been set on
		/// the current PlayGameInfo.
		/// </summary>
		public int PlayGameId {
			get {
				return m_playGameInfo.smallItem.id;
			}
		}

		/// <summary>
		/// ゲームが終わった際に一つの情報へまとめます。
		/// </summary>

		private static GameResult m_gameResult = new GameResult();
		public GameResult GameResult
		{
			get
			{
				return m_gameResult;
			}
		}

		/// <summary>
		/// Replaces the static result with an empty one. All scores, counts, SkipPart and the lists
		/// built by the Add methods start over, so it belongs before a new lesson begins, after the
		/// previous EndRequest getter has run.
		/// </summary>
		public void GameResultClear() {
			m_gameResult = new GameResult ();
		}
	
		
		/// <summary>
		/// StudyEnd, GuildQuestEnd, MiniGameStart and MiniGameEnd are static, so they are shared
		/// across instances and kept until a caller assigns a new object.
		/// </summary>
		private static StudyEnd m_studyEnd = new StudyEnd();
		public StudyEnd StudyEnd 
		{
			get {
				return m_studyEnd;
			}
			set {
				m_studyEnd = value;
			}
		}

		private static GuildQuestEnd m_guildQuestEnd = new GuildQuestEnd();
		public GuildQuestEnd GuildQuestEnd
        {
			get
            {
				return m_guildQuestEnd;
            }
			set
            {
				m_guildQuestEnd = value;
            }
        }

		private static MiniGameStart m_miniGameStart = new MiniGameStart();
		public MiniGameStart MiniGameStart 
		{
			get {
				return m_miniGameStart;
			}
			set {
				m_miniGameStart = value;
			}
		}

		private static MiniGameEnd m_miniGameEnd = new MiniGameEnd();
		public MiniGameEnd MiniGameEnd 
		{
			get {
				return m_miniGameEnd;
			}
			set {
				m_miniGameEnd = value;
			}
		}

        #region クエスト情報セットメソッド(大項目)

        /// <summary>
        /// カテゴリー情報の保存
        /// </summary>

        public Category SelectedCategory {
			set { m_playGameInfo.category = value; }
			get { return m_playGameInfo.category; }
		}
		#endregion

		#region クエスト情報セットメソッド(中項目)
		/// <summary>
		/// クエストのジャンル
		/// </summary>
		public QuestGenre SelectedQuestGenre {
			set { m_playGameInfo.questGenre = value; }
			get { return m_playGameInfo.questGenre; }
		}


		/// <summary>
		/// middleItemIdを取得するためのもの 
		/// </summary>
		public int SelectedMiddleItemId {
			// Like PlayGameId, this reads through middleItem without a null check.
			get { return m_playGameInfo.middleItem.id; }
		}
		#endregion

		#region クエスト情報セットメソッド(小項目)

		/// <summary>
		/// selectItemIdを取得するためのもの
		/// </summary>
		public int SelectedSmallItemId {
			get { return m_playGameInfo.smallItem.id; }
		}

		/// <summary>
		/// どのキャラクターと会話するか
		/// </summary>
		public Character SelectedStoryCharacter {
			set { m_playGameInfo.storyCharacter = value; }
			get { return m_playGameInfo.storyCharacter; }
		}


		/// <summary>
		/// トレーニングのタイプ
		/// </summary>
		public TrainingType SelectedTrainingType {
			set { m_playGameInfo.trainingInfo.trainingType = value; }
			get { return m_playGameInfo.trainingInfo.trainingType; }
		}

		/// <summary>
		/// セリフ機能：問題ジャンル
		/// </summary>
		public SayItType SelectedSayItType {
			set { m_playGameInfo.trainingInfo.sayItType = value; }
			get { return m_playGameInfo.trainingInfo.sayItType; }
		}

		/// <summary>
		/// セリフ機能：問題ジャンルのレベル
		/// </summary>
		public int SelectedSayItLevel {
			set { m_playGameInfo.trainingInfo.level = value; }
			get { return m_playGameInfo.trainingInfo.level; }
		}

		/// <summary>
		/// セリフ機能：モード
		/// </summary>
		public SayItMode SelectedSayItMode {
			set { m_playGameInfo.trainingInfo.sayItMode = value; }
			get { return m_playGameInfo.trainingInfo.sayItMode; }
		}

		/// <summary>
		/// 発話回数
		/// </summary>
		public int SpeechCount {
			// Stored on the static GameResult. SetQuestResult increments it, and each EndRequest
			// getter divides the score totals by it.
			get { return m_gameResult.speechCount; }
			set { m_gameResult.speechCount = value; }
		}

		/// <summary>
		/// 分岐回数（発話トレーニング用）
		/// </summary>
		public int SwitchCount
		{
			// Divisor for the talk score in the quest, role-play, organization and guild requests;
			// when it is 0, those requests send -1 as the talk score.
			get { return m_gameResult.switchCount; }
			set { m_gameResult.switchCount = value; }
		}

		/// <summary>
		/// スコアは1つのみ想定
		/// </summary>
		public int MaxPointCount {
            get { return m_gameResult.maxPointCount; }
            set { m_gameResult.maxPointCount = value; }
        }

		/// <summary>
		/// セリフ機能：問題数
		/// </summary>
		public int QuestionCount {
            get { return m_gameResult.questionCount; }
            set { m_gameResult.questionCount = value; }
        }

		//選択したジャンルの保存
		int categoryId = 0;
		/// <summary>
		/// The role-play category ids are plain instance fields, not part of PlayGameInfo, so
		/// InitOrganization leaves them alone; ClearStudySelectedInfo resets them to 0.
		/// </summary>
		public int SelectRolePlayCategoryId
		{
			set { categoryId = value; }
			get { return categoryId; }
		}

		//選択したジャンル（小）の保存
		int subCategoryId = 0;
		public int SelectRolePlaySubCategoryId
		{
			set { subCategoryId = value; }
			get { return subCategoryId; }
		}

		int studyChartContentsId;
		public int SelectedStudyChartContents
		{
			set { studyChartContentsId = value; }
			get { return studyChartContentsId; }
		}

		int studyChartSubContentsId;
		public int SelectedStudyChartSubContents
		{
			set { studyChartSubContentsId = value; }
			get { return studyChartSubContentsId; }
		}

		/// <summary>
		/// ミニゲームのタイプ
		/// </summary>
		public MiniGameType SelectedMiniGameType {
			set { m_playGameInfo.miniGameType = value; }
			get { return m_playGameInfo.miniGameType; }
		}

		/// <summary>
		/// 発話トレーニング用
		/// </summary>
		public SpeachTrainingType SelectedSpeachTrainingType {
			set 
			{
				m_playGameInfo.trainingInfo.speachTrainingType = value;
			
			}
			get { return m_playGameInfo.trainingInfo.speachTrainingType; }
		}

		/// <summary>
		/// ロールプレイ機能のタイプ
		/// </summary>
		public RolePlayType SelectedRolePlayType {
			set { m_playGameInfo.trainingInfo.rolePlayType = value; }
			get { return m_playGameInfo.trainingInfo.rolePlayType; }
		}
			#endregion

			

		public SpecialType SelectedSpecialType {
			set { m_playGameInfo.specialType = value; }
			get { return m_playGameInfo.specialType; }
		}

		/// <summary>
		/// プレイ中のゲーム選択情報を初期化する
		/// </summary>
		public void ClearStudySelectedInfo() {
			// Resets every selection to its Non member, the say-it level to 1, the role-play ids
			// to 0 and LPT to Learn, then clears the guild state. It does not touch GameResult or
			// smallItem.
			SelectedCategory = Category.Non;

			SelectedQuestGenre = QuestGenre.Non;

			SelectedStoryCharacter = Character.Non;

			SelectedTrainingType = TrainingType.Non;

			SelectedSayItType = SayItType.Non;

			SelectedSayItMode = SayItMode.Non;

			SelectedSayItLevel = 1;//Levelは1~と定義されている
	
			SelectedSpeachTrainingType = SpeachTrainingType.Non;

			SelectedRolePlayType = RolePlayType.Non;

			SelectRolePlayCategoryId = 0;
		
			SelectRolePlaySubCategoryId = 0;

			SelectedMiniGameType = MiniGameType.Non;

			SelectedSpecialType = SpecialType.Non;

			LPTMode = LPT.Learn;

			// Guild state is cleared as part of every selection reset, so a guild quest has to set
			// its guild and quest ids again after this call.
			InitializeGuild();
		}

		/// <summary>
		/// SmallItem情報を利用する場合のゲーム情報保存
		/// </summary>
		public void SetPlayGameInfo(SmallItem smallItem)
		{
			// Stores the reference, not a copy, so later changes to the passed item show up in
			// PlayGameId and the EndRequest getters.
			m_playGameInfo.smallItem = smallItem;
		}

		/// <summary>
		/// 団体のコンテンツ情報を利用した際の保存メソッド
		/// </summary>

		public void SetPlayGameInfoSolvitra(WebApiManager.OrganizationLessonListResponse.ContentList data)
		{
			// Builds a fresh SmallItem holding only the content id, then maps the organization
			// lesson's lpt and mode fields onto the play-game info.
			m_playGameInfo.smallItem = new SmallItem();
			m_playGameInfo.smallItem.id = data.contentID;

			// The raw server value is kept in bkLptMode, and ORGEndRequest sends that raw number,
			// not the mapped enum.
			m_playGameInfo.bkLptMode = data.lpt;

			// Both 0 and 1 map to Learn, and any value outside 0 to 3 also falls back to Learn.
			// Example: lpt 3 gives Try, while bkLptMode stays 3.
			m_playGameInfo.lptMode = data.lpt switch
			{
				0 => LPT.Learn,
				1 => LPT.Learn,
				2 => LPT.Practice,
				3 => LPT.Try,
				_ => LPT.Learn,
			};

			// Mode 0 resets only sayItMode, so speachTrainingType keeps whatever an earlier call
			// set. A mode outside 0 to 3 changes neither field.
			switch (data.mode)
			{
				case 0:
					m_playGameInfo.trainingInfo.sayItMode = SayItMode.Non;
					break;
				case 1:
					m_playGameInfo.trainingInfo.sayItMode = SayItMode.Quiz;
					m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Repeat;
					break;
				case 2:
					m_playGameInfo.trainingInfo.sayItMode = SayItMode.Repeat;
					m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Shadowing;
					break;
				case 3:
					m_playGameInfo.trainingInfo.sayItMode = SayItMode.Check;
					m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Check;
					break;
			}

			m_playGameInfo.isOrgCase = (WebApiManager.OrganizationLessonListResponse.ContentCase)data.contentCase;

			// Only AITALK content copies its id into isContentID; for other cases isContentID
			// keeps its earlier value.
			if (m_playGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.AITALK)
			{
				isContentID = data.contentID;
			}

		}


		/// <summary>
		/// 団体のバリエーションコンテンツ保存メソッド
		/// </summary>
		public void SetPlayGameInfoSolvitraVariation(WebApiManager.OrganizationLessonListResponse.VariationContentList data)
		{
			// Same mapping as SetPlayGameInfoSolvitra for a variation entry, except that
			// isContentID is never updated.
			m_playGameInfo.smallItem = new SmallItem();
			m_playGameInfo.smallItem.id = data.contentID;

			m_playGameInfo.bkLptMode = data.lpt;

			m_playGameInfo.lptMode = data.lpt switch
			{
				0 => LPT.Learn,
				1 => LPT.Learn,
				2 => LPT.Practice,
				3 => LPT.Try,
				_ => LPT.Learn,
			};

			switch (data.mode)
			{
				case 0:
					m_playGameInfo.trainingInfo.sayItMode = SayItMode.Non;
					break;
				case 1:
					m_playGameInfo.trainingInfo.sayItMode = SayItMode.Quiz;
					m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Repeat;
					break;
				case 2:
					m_playGameInfo.trainingInfo.sayItMode = SayItMode.Repeat;
					m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Shadowing;
					break;
				case 3:
					m_playGameInfo.trainingInfo.sayItMode = SayItMode.Check;
					m_playGameInfo.trainingInfo.speachTrainingType = SpeachTrainingType.Check;
					break;
			}

			m_playGameInfo.isOrgCase = (WebApiManager.OrganizationLessonListResponse.ContentCase)data.contentCase;
		}



		#region 組織テスト
		public List<WebApiManager.OrganizationLessonListResponse.ContentList> TestDataList = new List<WebApiManager.OrganizationLessonListResponse.ContentList>();

		public WebApiManager.OrganizationLessonListResponse.LessonList isOrganizationLessonLists;
		public int isOrganizationCount;
		public bool isOrgChild;
		public bool isPageTopORG;
		public bool isOrgTestFlg;
#endregion

        /// <summary>
		/// 発音評価のスコア
		/// </summary>
		static float m_pronunciation = 0.0f;
		/// <summary>
		/// Backed by a static field, so the latest pronunciation value is shared by every PlayData
		/// instance. Impression and Fluency work the same way.
		/// </summary>
		public float Pronunciation
		{
			set { m_pronunciation = value; }
			get { return m_pronunciation; }
		}

		/// <summary>
		/// 印象評価のスコア
		/// </summary>
		static float m_impression = 0.0f;
		public float Impression
		{
			set { m_impression = value; }
			get { return m_impression; }
		}
		/// <summary>
		/// 流暢度評価のスコア
		/// </summary>
		static float m_fluency = 0.0f;
		public float Fluency
		{
			set { m_fluency = value; }
			get { return m_fluency; }
		}

		/// <summary>
		/// すべて足して平均を取る
		/// 平均が80以上でも、いずれかが80未満なら79とする
		/// </summary>
		public float Score {
			// Each stored 0..1 score is floored to a whole percent and capped at 100 (there is no
			// lower bound), then the three are averaged with integer division. An average of 80 or
			// more is lowered to 79 when any single part is below 80. Example: 0.90, 0.85 and 0.75
			// give 90, 85 and 75; (90+85+75)/3 = 83, but fluency is under 80, so the result is 79.
			get {
				Debug.Log ("Pronunciation:" + Pronunciation + " Impression:" + Impression + " Fluency:" + Fluency);
				int pronRate = Mathf.FloorToInt (Pronunciation * 100);
				if (pronRate > 100) {
					pronRate = 100;
				}
				int impRate = Mathf.FloorToInt (Impression * 100);
				if (impRate > 100) {
					impRate = 100;
				}
				int fluRate = Mathf.FloorToInt (Fluency * 100);
				if (fluRate > 100) {
					fluRate = 100;
				}
				// Integer division truncates: 80 + 80 + 81 = 241 gives 80.
				int resultRate = (pronRate + impRate + fluRate) / 3;
				if ( resultRate >= 80 )
				{
					if ( pronRate < 80 ||
						impRate < 80 ||
						fluRate < 80 )
					{
						Debug.Log ("認識評価は80(PERFECT)より上ですが、発音,印象,流暢のいずれかが80(Sランク)を超えていないため、認識評価を79(EXCELLENT)とします。");
						resultRate = 79;
					}
				}
				Debug.Log ("認識評価: " + resultRate);
				return resultRate;
			}
			set {
				// Setting Score writes the same value into all three parts, so reading it back
				// returns the floored percent of that value, subject to the cap and the 79 rule.
				Pronunciation = value;
				Impression = value;
				Fluency = value;
			}
		}


		/// <summary>
		/// 認識評価の解算出
		/// <param name="pronunciation">発音評価</param>
		/// <param name="impression">印象評価</param>
		/// <param name="fluency">流暢度</param>
		/// <param name="score">会話内容</param>
		/// </summary>
		public void SetQuestResult(float pronunciation, float impression, float fluency, int score) {
			// Stores the raw 0..1 scores for Score, then turns each into a whole-number point
			// clamped to 1..100 and adds it to the running totals in GameResult. Each call counts
			// as one utterance.
			Pronunciation = pronunciation;
			Impression = impression;
			Fluency = fluency;
			Debug.Log("Julius 値: " + pronunciation + ", " + impression + ", " + fluency + ", " + score);
			// Example: 0.004 floors to 0 and is raised to 1, while 1.2 gives 120 and is cut to
			// 100.
			int pron = Mathf.FloorToInt (pronunciation * POINT_COUNT_RATE);
			Debug.Log("計算,発音:" + pron );
			if (pron > POINT_COUNT_MAX) {
				pron = POINT_COUNT_MAX;
			} else if( pron < POINT_COUNT_MIN) {
				pron = POINT_COUNT_MIN;
			}

			Debug.Log("今回の発音:" + pron);
			int imp = Mathf.FloorToInt (impression * POINT_COUNT_RATE);
			Debug.Log("計算,印象:" + imp );
			if (imp > POINT_COUNT_MAX) {
				imp = POINT_COUNT_MAX;
			} else if( imp < POINT_COUNT_MIN) {
				imp = POINT_COUNT_MIN;
			}
			Debug.Log("今回の印象:" + imp);
			int flu = Mathf.FloorToInt (fluency * POINT_COUNT_RATE);
			Debug.Log("計算,流暢:" + flu );
			if (flu > POINT_COUNT_MAX) {
				flu = POINT_COUNT_MAX;
			} else if( flu < POINT_COUNT_MIN) {
				flu = POINT_COUNT_MIN;
			}
			Debug.Log("今回の流暢:" + flu);
			// The conversation score is added as given, with no scaling or clamping.
			int con = score; // AiTalk
			Debug.Log("今回の会話:" + con);
			m_gameResult.pronunciationScore += pron;
			m_gameResult.impressionScore += imp;
			m_gameResult.fluencyScore += flu;
			m_gameResult.talkScore += con;
			Debug.Log("(総合)発音: " + m_gameResult.pronunciationScore + ", 印象: " + m_gameResult.impressionScore + ", 流暢: " + m_gameResult.fluencyScore + ", 会話内容: " + m_gameResult.talkScore);
			// Incrementing here keeps SpeechCount equal to the number of scores added, which the
			// EndRequest getters depend on when they divide the totals.
			SpeechCount ++;
			Debug.Log("ここまでの発話回数:" + SpeechCount);
		}

		/// <summary>
		/// スキップしたパート（最初の1回のみ記録）
		/// </summary>
		public int SkipPart
		{
			get{ return m_gameResult.skipPart; }
			set {
				// Only the first skip with a positive part is kept. While the stored value is 0 or
				// negative, any value, including 0 or a negative one, replaces it.
				if (m_gameResult.skipPart <= 0) {
					m_gameResult.skipPart = value;
					Debug.Log ("スキップしたパート:" + m_gameResult.skipPart);
				} else {
					Debug.Log ("パート:" + m_gameResult.skipPart + "で既にスキップしている");
				}
			}
		}

		/// <summary>
		/// 音素登録可否
		/// 音声データの送信を許可する場合をtrue。
		/// 許可しない場合をfalse。
		/// </summary>
		public bool AddPhonemeCheck()
		{
			// Follows isVoiceDataSend, including its per-environment default.
			bool ret = false;

			if (isVoiceDataSend)
			{
				Debug.Log("音声データの送信を許可する");
				ret = true;
			}
			else
			{
				Debug.Log("音声データの送信を許可しない");
			}
			return ret;
		}

		/// <summary>
		/// 発音ミス位置特定に必要となる音素データをリストにして保存
		/// </summary>
		public void AddPhonemeInfo(PhonemeInfo phonemeData)
		{
			// Packs one entry as [part, phoneme, flag] with the flag 0 for a correct phoneme and 1
			// for a mistake. ClampPhonemeList reads index 2 as an int, so that position must stay
			// an int.
			object[] param = new object[3];
			param [0] = phonemeData.part;
			param [1] = phonemeData.phoneme;
			param [2] = (phonemeData.isCorrect) ? 0 : 1;
			m_gameResult.phonemeList.Add(param);
		}

		// ChatGPT Audio Sentence API
		public void AddChatGPTPhonemeInfo(ChatGPTPhonemeInfo chatGPTPhonemeData)
		{
			// Entries go to a separate list that no EndRequest getter in this class sends or
			// trims.
			object[] param = new object[4];
			param[0] = chatGPTPhonemeData.part;
			param[1] = chatGPTPhonemeData.phoneme;
			param[2] = chatGPTPhonemeData.recognitionText;
			param[3] = chatGPTPhonemeData.speechOrder;
			m_gameResult.chatGPTPhonemeList.Add(param);

		}

		/// <summary>
		/// 各パートのミスが発生した箇所をリストにして保持し、最終的にAPIへ渡す。
		/// </summary>
		public void AddFailedInfo(SpeakFailed info)
		{
			// Each entry is [failedPart, failedCount]; the lesson EndRequest getters send the list
			// as errorList, and the guild request sends it as failedList.
			int[] param = new int[2];
			param[0] = info.failedPart;
			param[1] = info.failedCount;
			m_gameResult.errorList.Add(param);
		}

		/// <summary>
		/// Collected entries are copied into ORGEndRequest's question list when that request is
		/// built.
		/// </summary>
		public void AddORGQuestionInfo(int flag, string question, string correct, string answer, string julius, int part)
		{
			OrgPlayRecord2 param = new OrgPlayRecord2();
			param.correctIncorrectFlag = flag;
			param.questionText = question;
			param.correctText = correct;
			param.answerText = answer;
			param.juliusText = julius;
			param.part = part;
			m_gameResult.orgPlayRecord2.Add(param);
		}

		// for OrgGameManager
		public void AddORGameInfo(OrgGame info)
        {
			// Appends a three-value [Id, Count, timeUp] array to OrgAnswerLists, the same list
			// AddGameInfo adds two-value arrays to, so the list can mix both shapes. ORGEndRequest
			// sends it as minigameList.
			int[] param = new int[3];
			param[0] = info.Id;
			param[1] = info.Count;
			param[2] = info.timeUp;
			m_gameResult.OrgAnswerLists.Add(param);
		}

		public void AddORGameInfo2(int id, int flag, int time, string question, string correct, string answer)
		{
			OrgPlayRecord param = new OrgPlayRecord();
			param.utteranceID = id;
			param.correctIncorrectFlag = flag;
			param.answerTime = time;
			param.questionText = question;
			param.correctText = correct;
			param.answerText = answer;
			m_gameResult.orgPlayRecord.Add(param);
		}


		public void AddGameInfo(OrgGame info)
		{
			// Two-value [Count, timeUp] form without an id, appended to the same OrgAnswerLists as
			// AddORGameInfo.
			int[] param = new int[2];
			param[0] = info.Count;
			param[1] = info.timeUp;
			m_gameResult.OrgAnswerLists.Add(param);
		}

		public void AddMinigameTotalTime(int inData)
		{
			// Overwrites rather than adds, so only the last reported total is sent by
			// ORGEndRequest.
			m_gameResult.minigameTotalItme = inData;
		}

		#region クエストのリクエスト内容
		/// <summary>
		/// クエスト系の送信情報
		/// </summary>
		public QuestEndRequest QuestEndRequest
		{
			get
			{
				// Each EndRequest getter saves the current experience and maximum into
				// PlayGameInfo before building the request, so the values from before the server
				// response stay available to other code.
				PlayGameInfo.bkNowExp = this.isExp;
				PlayGameInfo.bkExpMax = this.isExpMax;

				QuestEndRequest data = new QuestEndRequest();

				data.questId = PlayGameInfo.smallItem.id;
				data.lpt = (int)PlayGameInfo.lptMode;
				data.skipPart = GameResult.skipPart;
				Debug.Log("発話回数：" + SpeechCount);
				Debug.Log("2択以上の選択肢の登場数：" + SwitchCount);
				// A recorded skip makes the three speech scores -1 whatever was collected. The
				// talk score below is still computed.
				if (data.skipPart > 0)
				{
					// スキップありの場合はすべて-1を送信
					data.pronunciation = -1;
					data.impression = -1;
					data.fluency = -1;
				}
				else if (SpeechCount > 0)
				{
					// Integer averages of the 1..100 points: totals of 250 over 3 utterances give
					// 83. With no skip and SpeechCount at 0, the three fields keep the new
					// request's initial values.
					data.pronunciation = GameResult.pronunciationScore / SpeechCount;
					Debug.Log("発音：" + GameResult.pronunciationScore + " / " + SpeechCount + " = " + data.pronunciation);
					data.impression = GameResult.impressionScore / SpeechCount;
					Debug.Log("印象：" + GameResult.impressionScore + " / " + SpeechCount + " = " + data.impression);
					data.fluency = GameResult.fluencyScore / SpeechCount;
					Debug.Log("流暢：" + GameResult.fluencyScore + " / " + SpeechCount + " = " + data.fluency);
				}
				// Talk score is the conversation total divided by the number of branch choices, or
				// -1 when there were none.
				if (SwitchCount > 0)
				{
					data.talkScore = GameResult.talkScore / SwitchCount;
					Debug.Log("会話：" + GameResult.talkScore + " / " + SwitchCount + " = " + data.talkScore);
				}
				else
				{
					data.talkScore = -1;
					Debug.Log("会話：" + data.talkScore);
				}
				
				data.phonemeList = GameResult.phonemeList;
				// data.phonemeList is the same list object as GameResult.phonemeList, so the clamp
				// also shortens the list stored in GameResult.
				ClampPhonemeList(ref data.phonemeList);
				data.errorList = GameResult.errorList;

				// With the quest-result debug flag on, the computed values are discarded and
				// replaced with random ones from DummyResult.
				if (isQuestResultDebug) {
					data = DummyResult (data);
				}
				return data;
			}
		}
		#endregion

		#region クエストのデバッグ
		/// <summary>
		/// クエストのダミーリザルト
		/// </summary>
		/// <returns>The result.</returns>
		private QuestEndRequest DummyResult(QuestEndRequest dummyRequest)
		{

			// Random.Range with ints excludes the upper bound, so it returns 1 or 2, and about
			// half the calls take the perfect branch.
			bool isPerfect = (UnityEngine.Random.Range (1, 3) % 2 == 0);

			// skipPart is forced to 0 so a debug result never looks like a skipped play.
			dummyRequest.skipPart = 0;

			if (isPerfect) {
				dummyRequest.pronunciation = 100;
				dummyRequest.impression = 100;
				dummyRequest.fluency = 100;
				dummyRequest.talkScore = 100;
			} else {
				// Each score is drawn independently from 60 to 100 inclusive.
				dummyRequest.pronunciation = UnityEngine.Random.Range (60, 101);
				dummyRequest.impression = UnityEngine.Random.Range (60, 101);
				dummyRequest.fluency = UnityEngine.Random.Range (60, 101);
				dummyRequest.talkScore = UnityEngine.Random.Range (60, 101);
			}

			// Empty lists replace the collected phoneme and error data.
			dummyRequest.phonemeList = new List<object[]>();
			dummyRequest.errorList = new List<int[]>();

			return dummyRequest;
		}
		#endregion

		#region ストーリーのリクエスト内容
		/// <summary>
		/// ストーリー系の送信情報
		/// </summary>
		public StoryEndRequest StoryEndRequest
		{
			get {
				PlayGameInfo.bkNowExp = isExp;
				PlayGameInfo.bkExpMax = isExpMax;

				// Same averaging as QuestEndRequest, but the talk score is always -1 and there is
				// no debug replacement.
				StoryEndRequest data = new StoryEndRequest();

				data.questId = PlayGameInfo.smallItem.id;
				data.lpt = (int)PlayGameInfo.lptMode;
				data.skipPart = GameResult.skipPart;
				Debug.Log("発話回数：" + SpeechCount);
				if (data.skipPart > 0)
				{
					// スキップありの場合はすべて-1を送信
					data.pronunciation = -1;
					data.impression = -1;
					data.fluency = -1;
				}
				else if (SpeechCount > 0)
				{
					data.pronunciation = GameResult.pronunciationScore / SpeechCount;
					Debug.Log("発音：" + data.pronunciation);
					data.impression = GameResult.impressionScore / SpeechCount;
					Debug.Log("印象：" + data.impression);
					data.fluency = GameResult.fluencyScore / SpeechCount;
					Debug.Log("流暢：" + data.fluency);
				}
				data.talkScore = -1;
				data.phonemeList = GameResult.phonemeList;
				ClampPhonemeList(ref data.phonemeList);
				data.errorList = GameResult.errorList;

				return data;
			}
		}
		#endregion

		#region セリフのリクエスト内容
		/// <summary>
		/// セリフ系の送信情報
		/// </summary>
		public SayItEndRequest SayItEndRequest
		{
			get {
				PlayGameInfo.bkNowExp = isExp;
				PlayGameInfo.bkExpMax = isExpMax;

				SayItEndRequest data = new SayItEndRequest();
				data.packId = PlayGameInfo.smallItem.id;
				// qcr is the numeric SayItMode: Quiz 1, Check 2, Repeat 3, Non 4.
				data.qcr = (int)SelectedSayItMode;
				data.answerList = GameResult.answerList;
				Debug.Log("発話回数：" + SpeechCount);
				Debug.Log("2択以上の選択肢の登場数：" + SwitchCount);
				// The skip is read from GameResult, but no skipPart is put on this request, unlike
				// the quest and story requests.
				if (GameResult.skipPart > 0)
				{
					// スキップありの場合はすべて-1を送信
					data.pronunciation = -1;
					data.impression = -1;
					data.fluency = -1;
				}
				else if (SpeechCount > 0)
				{
					data.pronunciation = GameResult.pronunciationScore / SpeechCount;
					data.impression = GameResult.impressionScore / SpeechCount;
					data.fluency = GameResult.fluencyScore / SpeechCount;
				}
				Debug.Log("発音：" + data.pronunciation);
				Debug.Log("印象：" + data.impression);
				Debug.Log("流暢：" + data.fluency);
				data.phonemeList = GameResult.phonemeList;
				ClampPhonemeList(ref data.phonemeList);
				data.errorList = GameResult.errorList;

				return data;
			}
		}
        #endregion

		/// <summary>
		/// 発話トレーニングの送信情報
		/// </summary>
		public SpkngTrEndRequest SpkngTrEndRequest
		{
			get
			{
				PlayGameInfo.bkNowExp = isExp;
				PlayGameInfo.bkExpMax = isExpMax;

				SpkngTrEndRequest data = new SpkngTrEndRequest();

				data.questId = PlayGameInfo.smallItem.id;
				// rsc is the numeric SpeachTrainingType, such as Repeat 1 or Shadowing 2; lpt
				// comes from LPTMode, which reads the same PlayGameInfo value the other requests
				// use.
				data.rsc = (int)SelectedSpeachTrainingType;
				data.lpt = (int)LPTMode;

				data.skipPart = GameResult.skipPart;
				if (GameResult.skipPart > 0)
				{
					// スキップありの場合はすべて-1を送信
					data.pronunciation = -1;
					data.impression = -1;
					data.fluency = -1;
				}
				else
				{
					Debug.Log("発話回数：" + SpeechCount);
					if (SpeechCount > 0)
					{
						data.pronunciation = GameResult.pronunciationScore / SpeechCount;
						data.impression = GameResult.impressionScore / SpeechCount;
						data.fluency = GameResult.fluencyScore / SpeechCount;
					}
				}
				Debug.Log("発音：" + data.pronunciation);
				Debug.Log("印象：" + data.impression);
				Debug.Log("流暢：" + data.fluency);
				data.talkScore = -1;
				data.phonemeList = GameResult.phonemeList;
				ClampPhonemeList(ref data.phonemeList);
				data.errorList = GameResult.errorList;

				return data;
			}
		}


		#region ミニレッスンの送信情報
		public MiniLessonEndRequest MiniLessonEndRequest
		{
			get
			{
				PlayGameInfo.bkNowExp = isExp;
				PlayGameInfo.bkExpMax = isExpMax;

				// The mini-lesson request carries no talk score, so SwitchCount plays no part
				// here.
				MiniLessonEndRequest data = new MiniLessonEndRequest();

				data.lessonId = PlayGameInfo.smallItem.id;
				data.skipPart = GameResult.skipPart;
				Debug.Log("発話回数：" + SpeechCount);
				if (GameResult.skipPart > 0)
				{
					// スキップありの場合はすべて-1を送信
					data.pronunciation = -1;
					data.impression = -1;
					data.fluency = -1;
				}
				else if (SpeechCount > 0)
				{
					data.pronunciation = GameResult.pronunciationScore / SpeechCount;
					Debug.Log("発音：" + data.pronunciation);
					data.impression = GameResult.impressionScore / SpeechCount;
					Debug.Log("印象：" + data.impression);
					data.fluency = GameResult.fluencyScore / SpeechCount;
					Debug.Log("流暢：" + data.fluency);
				}
				data.phonemeList = GameResult.phonemeList;
				ClampPhonemeList(ref data.phonemeList);

				data.errorList = GameResult.errorList;

				return data;
			}
		}
		#endregion

		#region ロールプレイの送信情報
		/// <summary>
		/// ロールプレイ系の送信情報
		/// </summary>
		public RoleplayEndRequest RolePlayEndRequest
		{
			get
			{
				PlayGameInfo.bkNowExp = isExp;
				PlayGameInfo.bkExpMax = isExpMax;

				RoleplayEndRequest data = new RoleplayEndRequest();

				data.rolePlayId = PlayGameInfo.smallItem.id;
				// SpeakingCheck always reports Learn (1), whatever LPT mode is selected.
				if (SelectedRolePlayType == RolePlayType.SpeakingCheck)
				{
					data.lpt = (int)LPT.Learn;
				}
				else
				{
					data.lpt = (int)PlayGameInfo.lptMode;
				}
				data.skipPart = GameResult.skipPart;
				Debug.Log("発話回数：" + SpeechCount);
				Debug.Log("2択以上の選択肢の登場数：" + SwitchCount);
				if (GameResult.skipPart > 0)
				{
					// スキップありの場合はすべて-1を送信
					data.pronunciation = -1;
					data.impression = -1;
					data.fluency = -1;
				}
				else if (SpeechCount > 0)
				{
					data.pronunciation = GameResult.pronunciationScore / SpeechCount;
					Debug.Log("発音：" + data.pronunciation);
					data.impression = GameResult.impressionScore / SpeechCount;
					Debug.Log("印象：" + data.impression);
					data.fluency = GameResult.fluencyScore / SpeechCount;
					Debug.Log("流暢：" + data.fluency);
				}
				if (SwitchCount > 0)
				{
					data.talkScore = GameResult.talkScore / SwitchCount;
					Debug.Log("会話：" + GameResult.talkScore + " / " + SwitchCount + " = " + data.talkScore);
				}
				else
				{
					data.talkScore = -1;
					Debug.Log("会話：" + data.talkScore);
				}
				data.phonemeList = GameResult.phonemeList;
				ClampPhonemeList(ref data.phonemeList);

				data.errorList = GameResult.errorList;

				return data;
			}
		}
        #endregion

        #region 団体の送信情報
        public ORGEndRequest ORGEndRequest
		{
			get
			{
				Debug.Log ("団体のプレイ結果をサーバーへ渡す");
				// Builds the organization result. There is no skip handling, averages are capped
				// at the request's scoreMax, and the talk score is -1 for every case except
				// SIMULATION, ROLEPLAYING and INTERVIEW. It also counts answers and copies the
				// question and mini-game records into the request's lists.
				ORGEndRequest data = new ORGEndRequest();

				data.contentCase = (int)PlayGameInfo.isOrgCase;
				data.contentID = PlayGameInfo.smallItem.id;
				Debug.Log ("コンテンツ区分: " + data.contentCase + ", コンテンツID: " + data.contentID);

				Debug.Log("問題数：" + QuestionCount);

				data.skipPart = GameResult.skipPart;
				Debug.Log("発話回数：" + SpeechCount);
				Debug.Log("2択以上の選択肢の登場数：" + SwitchCount);

				Debug.Log("(総合)発音: " + GameResult.pronunciationScore + ", 印象: " + GameResult.impressionScore + ", 流暢: " + GameResult.fluencyScore + ", 会話内容: " + GameResult.talkScore);
				

				// With SpeechCount 0, the three speech scores keep the new request's initial
				// values, because no -1 is assigned here.
				if (SpeechCount > 0)
				{
					data.pronunciation = GameResult.pronunciationScore / SpeechCount;
					// CheckScoreValue only caps from above, so averages are limited to scoreMax
					// but never raised.
					data.pronunciation = CheckScoreValue(data.pronunciation, data.scoreMax);
					Debug.Log("発音：" + data.pronunciation);
					data.impression = GameResult.impressionScore / SpeechCount;
					data.impression = CheckScoreValue(data.impression, data.scoreMax);
					Debug.Log("印象：" + data.impression);
					data.fluency = GameResult.fluencyScore / SpeechCount;
					data.fluency = CheckScoreValue(data.fluency, data.scoreMax);
					Debug.Log("流暢：" + data.fluency);
				}
				if (SwitchCount > 0)
				{
					data.talkScore = GameResult.talkScore / SwitchCount;
					data.talkScore = CheckScoreValue(data.talkScore, data.scoreMax);
					Debug.Log("会話：" + GameResult.talkScore + " / " + SwitchCount + " = " + data.talkScore);
				}
				else
				{ 
					data.talkScore = -1;
					Debug.Log("2択以上の問題が無かった: " + data.talkScore);
				}

				//モードによって送るパラメータを変更
				Debug.Log("レッスンモード: " + PlayGameInfo.isOrgCase);
				// The talk score is computed for every case first, then overwritten with -1 for
				// the listed cases; the three cases that break without a change keep the averaged
				// value.
				switch (PlayGameInfo.isOrgCase)
				{
					case WebApiManager.OrganizationLessonListResponse.ContentCase.INTRODUCTION:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.READING:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.PICTURE:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.NUMBER:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.PRONUNCIATION:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.GIVEEXAMPLE:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Words:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.TRANSLATION_Sentences:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.LIGHTNING:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
						{
							data.talkScore = -1;
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.SIMULATION:
						{
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
						{
							break;
						}
					case WebApiManager.OrganizationLessonListResponse.ContentCase.INTERVIEW:
						{
							break;
						}
				}

				//発話のみの場合正解数は付けない
				if (PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.READING )
				{
					// Reading content sends no correct or incorrect counts at all.
					Debug.Log("発話トレーニングのため正解数表示なし");
				}
				else
				{
					// Counts entries of answerList by their first element: 0 is counted as
					// incorrect and any other value as correct.
					int correctnum = 0;
					int errornum = 0;


					for (int i = 0; i < m_gameResult.answerList.Count; i++)
					{
						if (m_gameResult.answerList[i][0] == 0)
						{
							//不正解
							errornum++;
						}
						else
						{
							//正解
							correctnum++;
						}
					}
					Debug.Log ("正解数: " + correctnum + ", 不正解数: " + errornum);

					//数え終わったらリザルトに渡す
					if (m_gameResult.answerList.Count != 0)
					{
						// Counts are added only when at least one answer was recorded, so an empty
						// answer list sends an empty answerCnts instead of [0, 0]. The order is
						// correct count first, then incorrect.
						data.answerCnts.Add(correctnum);//正解
						data.answerCnts.Add(errornum);//不正解
					}
				}

				// Each unanswered item is sent as a one-element array holding its Id.
				for (int i = 0; i < m_gameResult.orgPlayError.Count; i++)
				{
					int[] param = new int[1];
					param[0] = m_gameResult.orgPlayError[i].Id;
					data.notAnswerList.Add(param);
				}

				//発音ミス箇所送信
				data.phonemeList = GameResult.phonemeList;
				ClampPhonemeList(ref data.phonemeList);
				data.errorList = GameResult.errorList;

				data.Noruma = m_gameResult.Noruma;

				// OrgAnswerLists may hold both the three-value arrays from AddORGameInfo and the
				// two-value arrays from AddGameInfo, and is sent as it is.
				data.minigameList = m_gameResult.OrgAnswerLists;
				foreach(OrgPlayRecord2 data2 in m_gameResult.orgPlayRecord2)
				{
					//問題の情報を纏めている箇所
					QuestionListORG param = new QuestionListORG();
					param.correctIncorrectFlag = data2.correctIncorrectFlag;
					param.questionText = data2.questionText;
					param.correctText = data2.correctText;
					param.answerText = data2.answerText;
					param.juliusText = data2.juliusText;
					param.part = data2.part;
					data.questtionList.Add(param);
				}
				foreach(OrgPlayRecord data3 in m_gameResult.orgPlayRecord)
				{
					MiniGameListORG param = new MiniGameListORG();
					param.wordSentenceID = data3.utteranceID;
					param.correctIncorrectFlag = data3.correctIncorrectFlag;
					param.answerTime = data3.answerTime;
					param.questionText = data3.questionText;
					param.correctText = data3.correctText;
					param.answerText = data3.answerText;

					data.minigameList2.Add(param);
				}

				// The raw lpt saved by SetPlayGameInfoSolvitra is sent, so a lesson given as 0 is
				// reported as 0 even though it plays as Learn.
				data.lpt = Instance.PlayGameInfo.bkLptMode;
				Debug.Log ("サーバーへ送るためのLPTモード, L..1, P..2, T..3：" + data.lpt);
				data.minigameTotalTime = m_gameResult.minigameTotalItme;

				return data;
			}
		}

		/// <summary>
		/// Returns check unchanged unless it is above limit, in which case it logs and returns
		/// limit. Values below any minimum are not changed.
		/// </summary>
		public int CheckScoreValue(int check, int limit)
		{
			if (check > limit) { 						
				Debug.Log ("調整前: " + check + ", 調整後: " + limit);
				check = limit; 
			}
			return check;
		}


		#region ギルドのリクエスト内容
		/// <summary>
		/// ギルド系の送信情報
		/// </summary>
		public GuildQuestEndRequest GuildQuestEndRequest
		{
			get
			{
				GuildQuestEndRequest data = new GuildQuestEndRequest();

				data.guildId = isGuildId;
				data.questId = PlayGameId;
				data.shareId = PlayGameInfo.smallItem.shareId;
				// playType is 1 when the confirm-guild-quest flag is set, otherwise 0.
				data.playType = isConfirmGuildQuest ? 1 : 0;
				data.lpt = (int)PlayGameInfo.lptMode;
				data.skipPart = GameResult.skipPart;
				Debug.Log("発話回数：" + SpeechCount);
				if (data.skipPart > 0)
				{
					// スキップありの場合はすべて-1を送信
					data.pronunciation = -1;
					data.impression = -1;
					data.fluency = -1;
				}
				else if (SpeechCount > 0)
				{
					data.pronunciation = GameResult.pronunciationScore / SpeechCount;
					Debug.Log("発音：" + data.pronunciation);
					data.impression = GameResult.impressionScore / SpeechCount;
					Debug.Log("印象：" + data.impression);
					data.fluency = GameResult.fluencyScore / SpeechCount;
					Debug.Log("流暢：" + data.fluency);
				}
				if (SwitchCount > 0)
				{
					data.talkScore = GameResult.talkScore / SwitchCount;
				}
				else
				{
					data.talkScore = -1;
				}
				Debug.Log("会話：" + data.talkScore);
				data.phonemeList = GameResult.phonemeList;
				ClampPhonemeList(ref data.phonemeList);
				// The guild request sends the error list under the name failedList, unlike the
				// errorList field of the other requests.
				data.failedList = GameResult.errorList;

				return data;
			}
		}
		#endregion
		#endregion

		#region 組織ログイン　個人ログイン共通情報

		#region ユーザ情報
        public void ResponseDataToPlayData(ResponseUserInfo res)
		{
			// Copies the server's user info into the in-memory fields that Update's stamina
			// restore and the EndRequest experience backups read.
			this.isLevel = res.level;
			this.isStamina = res.battery;
			this.isStaminaMax = res.maxBattery;
			// Setting the timestamp also recomputes lastBatteryDateTime, so the restore timer
			// starts from the server's battery date.
			this.isLastStaminaTimestamp = res.batteryDate;
			this.isExp = res.nowExp;
			this.isExpMax = res.maxExp;
			this.isMaterial = res.currency.material;
			this.isMoney = res.currency.gold;
			this.isNice = res.currency.iinePoint;
		}

        #endregion

		#region 並び替えメニュー用保持データ

		public TttleSelectedPlayMode isTitleSelectedPlayMode;

		SortType sortType = SortType.DEFAULT;

		public SortType isSortType {
			set {
				sortType = value;
			}
			get {
				return sortType;
			}
		}

		public bool isCreateGeneral = false;
		public bool isGeneralMode = false;

        #endregion

        #region ギルドメニュー用情報を保持するためのもの

		public bool isGuildCreate = false;

        int guildId = 0;
        public int isGuildId {
			set {
				guildId = value;
			}
			get { return guildId; }
		}

        //ギルド情報登録
        GuildTopInfo guildInfo = new GuildTopInfo();
        public GuildTopInfo isGuildTopInfo {
            set { guildInfo = value; }
            get { return guildInfo; }
        }

        //ギルドクエストID保存用
        int guildQuestId = 0;

        public GuildQuestInfo guildQuestInfo = new GuildQuestInfo();

        public int isGuildQuestId
        {
            set { guildQuestId = value; }
            get { return guildQuestId; }
        }

        public int remainingTicket = 20;
		public string ticketRecoveryTime = "";
		public string ticketRecoveryText = "";
		public int exTicket;
		public int ticketMax;
		public int ticketRecoveryNum;
		public int ticketRecoveryWeek;
		public bool isEternal;

        #region フラグ情報

        /// <summary>
        /// Resets every guild field and flag to its starting value; ClearStudySelectedInfo calls
        /// this, so clearing a selection also ends guild context.
        /// </summary>
        public void InitializeGuild()
        {
            isGuildCreate = false;
            isGuildId = 0;
            isGuildTopInfo = new GuildTopInfo();
            isGuildQuestId = 0;
            guildQuestInfo = new GuildQuestInfo();
            isGuildMemberView = false;
            isPlayGuildQuest = false;
            isConfirmGuildQuest = false;
        }

        public bool isGuildMemberView = false;
		public bool isPlayGuildQuest = false;
		//任意ギルドクエストをプレイしたと確認するためのフラグ
		public bool isConfirmGuildQuest = false;
        #endregion


        #endregion

        #region モジュールの調整

        /// <summary>
        /// 音素リストの件数を一定数に指定する。
        /// サーバーでエラーにならない程度に音素数を減らす。
        /// <param name="_phonemeList">音素のリスト</param>
        /// </summary>
        public void ClampPhonemeList(ref List<object[]> _phonemeList) {
			// Keeps removing entries until at most PHONEME_LIST_COUNT (55) remain. Each pass
			// removes the earliest entry whose flag at index 2 is nonzero; once none are left, the
			// tail past index 55 is cut off. Example: 57 entries with one flagged give 56 after
			// the first pass, then RemoveRange(55, 1) leaves 55.
			int checkListNum = 2;

			// Lists already at 55 entries or fewer are left untouched, so the loop body never runs
			// for them.
			while(_phonemeList.Count > PHONEME_LIST_COUNT) {
				bool isRemoved = false;
				for (int i = 0; i < _phonemeList.Count; i++) {
					// The cast assumes index 2 holds a boxed int, as AddPhonemeInfo stores it; any
					// other type there throws InvalidCastException.
					if ((int)_phonemeList[i][checkListNum] != 0) {
						_phonemeList.Remove(_phonemeList[i]);
						isRemoved = true;
						break;
					}
				}
				if (!isRemoved) {
					// After this RemoveRange the count is exactly 55, so the while condition fails
					// and the loop ends.
					_phonemeList.RemoveRange(PHONEME_LIST_COUNT, _phonemeList.Count - PHONEME_LIST_COUNT);
				}
			}

			Debug.Log("音素の件数：" + _phonemeList.Count);
		}

        #endregion

		#endregion

		/// <summary>
		/// Returns the first entry for the given part that is marked not correct, or null when the
		/// part had no mistake or the list is empty.
		/// </summary>
		public PhonemeInfo CheckMistakeInfo(List<PhonemeInfo> list, int part)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].part == part && !list[i].isCorrect)
				{
					return list[i];
				}
			}
			return null;
		}

		public static bool IsAndroidOrganization()
		{
			return false;
		}

		public static bool IsChromeBook()
		{
			return false;
		}

		public static string PhoneModel
		{
			get
			{
				return SystemInfo.deviceModel;
			}
		}

		/// <summary>
		/// True while the active scene's name starts with "Title" or "Organization", so the check
		/// passes in those scenes even before IsSolvitraFlag is set; otherwise it follows the flag.
		/// </summary>
		public bool CheckSolvitra()
		{
			if (SceneManager.GetActiveScene().name.StartsWith("Title") || SceneManager.GetActiveScene().name.StartsWith("Organization"))
			{
				return true;
			}
			if (IsSolvitraFlag)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears the saved login, account, purchase and mail-organization values under the current
		/// environment's prefix only, so values saved for other connection types stay.
		/// CurrentAffiliationID and the purchase-run status use unprefixed keys and are reset for
		/// every environment.
		/// </summary>
		public void ResetAccount()
		{
			OrganizationCode = "";
			if (string.IsNullOrEmpty(LoginId))
			{
				LoginStatus = false;
			}
			isStoreNo = 1;
			LoginId = "";
			LoginStatus = false;
			UserCode = "";
			SaveAccountID = "";
			SaveAccountPW = "";
			IsLoginID_PW = false;
			DeviceID = "";
			OrganizationCode = "";
			isIAP = false;
			isIAPInitRun = false;
			isIAPRun = IAPRunStatus.non;
			isIAPSignature = "";
			isIAPPayload = "";
			isQRCodeLoginID = "";
			GeneralModeControlFlag = false;
			IsLoginAccountType = LoginAccountType.None.ToString();
			// -1 here differs from the 0 the getter returns for a key that was never saved.
			CurrentAffiliationID = -1;
			MailOrganizationID = 0;
			MailOrganizationName = "";
		}

		/// <summary>
		/// Decides whether the device counts as logged in to a dedicated account from the stored
		/// account type, organization code and login status, read through Instance and not this
		/// object.
		/// </summary>
		public bool IsDedicatedAccount()
		{
			// The value is thrown away, but the LoginId getter copies a platform-store id back
			// into PlayerPrefs when PlayerPrefs is empty, so this read can restore the saved id
			// before the checks below.
			_ = Instance.LoginId;
			string accountType = Instance.IsLoginAccountType;
			// For any account type other than None, a non-empty organization code wins first, then
			// a shared personal terminal is rejected, and otherwise the login status decides. With
			// type None, only the login status counts.
			if (!accountType.Equals(LoginAccountType.None.ToString()))
			{
				if (!string.IsNullOrEmpty(Instance.OrganizationCode))
				{
					return true;
				}
				// Reached only when no organization code is stored; SharedTerminalPersonalOLD is
				// not matched here and falls through to the login-status check.
				if (accountType.Equals(LoginAccountType.SharedTerminalPersonal.ToString()))
				{
					return false;
				}
				if (Instance.LoginStatus)
				{
					return true;
				}
			}
			else if (Instance.LoginStatus)
			{
				return true;
			}
			return false;
		}
    }
}
