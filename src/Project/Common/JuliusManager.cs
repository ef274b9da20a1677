/*
 * Wraps the native Julius speech recognizer for a Unity app as one MonoBehaviour, driven by a
 * static Status value that every method checks before acting. Initialize builds the engine's
 * command-line options and model data from asset-bundle text, then dictionaries are added and
 * activated while the status is Initialize. StartJulius runs the blocking recognition call on a
 * worker thread, and engine callbacks record event times, samples and pass results into a shared
 * JuliusResult. Stopping goes through a main-thread coroutine that keeps requesting a stop until
 * the worker sets End. Exit returns to Initialize for further dictionary work, and Clear releases
 * the engine back to Non.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;


namespace Project.Common
{
	/// <summary>
	/// Most state lives in static fields, so the status and result are shared no matter which
	/// component instance is used; callbacks reach the result through the static instance rather
	/// than this.
	/// </summary>
	public class JuliusManager : MonoBehaviour
	{
		/// <summary>
		/// ActionError writes these names, via ToString, as the prefix of the isError text.
		/// </summary>
		public enum Error
		{
			Non = 0,
			Init,
			DictTimeLoad,
			Exe,
			End,
			StartCall,
			StopCall,
			FileMakeWave,
			FileMakeText,
			UnityJulius,
		}

		//状態遷移方向
		public enum Status
		{
			/// <summary>
			/// Normal flow is Non, Initialize, Start, Recognition (set when the engine reports
			/// speech), ToEnd (stop requested), End (worker returned), then Initialize through Exit
			/// or Start again through StartJulius.
			/// </summary>
			Non = 0,
			Initialize,
			Start,
			Recognition,
			ToEnd,
			End,
		}

		private const string DICT_NAME = "mix_dict.dict";
		private const string DFA_NAME = "mix_dict.dfa";

		/// <summary>
		/// Native audio input entry points; the Audio* callbacks forward to them so the engine
		/// pulls microphone data through these managed callbacks.
		/// </summary>
		[DllImport("UnityJulius")]
		private static extern bool julius_adin_standby(int sfreq);

		[DllImport("UnityJulius")]
		private static extern bool julius_adin_begin();

		[DllImport("UnityJulius")]
		private static extern bool julius_adin_end();

		[DllImport("UnityJulius")]
		private static extern int julius_adin_read(IntPtr buf, int sampnum);

		[DllImport("UnityJulius")]
		private static extern bool julius_adin_terminate();


		/// <summary>
		/// Returns the live list, not a copy; Clear empties it, and DelDictionary leaves names in
		/// it.
		/// </summary>
		public List<string> GetLoadDictionarys
		{
			get { return m_loadDictionarys; }
		}

		public string GetEnableDictionary
		{
			get { return m_enableDictionary; }
		}


		//状態取得
		public static Status GetStatus()
		{
			return isStatus;
		}

		/// <summary>
		/// Holds only the most recent error text from ActionError; a successful Initialize resets
		/// it to null, and nothing else clears it.
		/// </summary>
		public string isError;

		/// <summary>
		/// Invoked from SpeecStop, which runs in an engine callback and so may be on the
		/// recognition worker thread.
		/// </summary>
		public System.Action StopJuliusAction;
		/// <summary>
		/// Set by Stop(true) so that StopAsync restarts recognition once the engine has reached
		/// End; while set, further Stop calls are ignored.
		/// </summary>
		private bool isResume = default;

		/* ------------------------ tailmargin ---------------------------*/
		private int tailmarginShort = TAIL_MARGIN_DEFAULT_VALUE_SHORT;
		private int tailmarginLong = TAIL_MARGIN_DEFAULT_VALUE_LONG;
		private int tailmarginManual = TAIL_MARGIN_DEFAULT_VALUE_MANUAL;
		/// <summary>
		/// 0 when the asset text is exactly "short", otherwise 1; only the list overload of
		/// ChangeTailmargin reads it.
		/// </summary>
		private int tailmarginMultipleChoiceMode;
		/// <summary>
		/// Milliseconds; StopAsync divides by 1000, so the default 300 waits 0.3 seconds before
		/// stopping.
		/// </summary>
		private int m_iManualmode_stop_delay = MANUALMODE_STOP_DELAY_DEFAULT_VALUE; //停止ディレイ.
		private const int MANUALMODE_STOP_DELAY_DEFAULT_VALUE = 300;
		private const int TAIL_MARGIN_DEFAULT_VALUE_SHORT = 600;
		private const int TAIL_MARGIN_DEFAULT_VALUE_LONG = 1500;
		private const int TAIL_MARGIN_DEFAULT_VALUE_MANUAL = 19000;

		/* ------------------------ SoundRecognitionLv ---------------------------*/
		public const string RECOGNITION_VOICE_LEVEL_DEFAULT = " -lv 1750 -zc 80, -lv 1750 -zc 60, -lv 1500 -zc 60, -lv 1400 -zc 60, -lv 1400 -zc 30";
		private const int DEBUG_LV_PALAM_VALUE = 2;
		private const int DEBUG_ZC_PALAM_VALUE = 4;

		/* ------------------------ RejectLong ---------------------------*/
		private int rejectLong_Auto = REJECT_LONG_DEFAULT_VALUE_AUTO;
		private int rejectLong_Manual = REJECT_LONG_DEFAULT_VALUE_MANUAL;
		private const int REJECT_LONG_DEFAULT_VALUE_AUTO = 8000;
		private const int REJECT_LONG_DEFAULT_VALUE_MANUAL = 20000;

		//ログ辞書関係
		private List<string> m_loadDictionarys = new List<string>();
		/// <summary>
		/// Records only the last dictionary activated by EnableDictionary; DisableDictionary and
		/// Clear set it back to empty.
		/// </summary>
		private string m_enableDictionary = "";

		//挿入オプション
		private string isDebugOptions = "";

		//入力ゲイン
		private float inputScalse = 1.0f;

        public const float NON_AGC_IOS_MORE = 13.0f;
        public const float NON_AGC_IOS_LESS = 13.2f;

        public const int zc_default_param = 60;

		/// <summary>
		/// The tail margin value most recently sent to the engine; it is assigned even when the
		/// engine call returned an error.
		/// </summary>
		public static int tailmarginSave;

		public const float STOP_DELAY_WAIT = 0.3f;

		//ステータス
		private static Status isStatus = Status.Non;

		//パラメータデバッグ
		public static bool isParameterDebug = false;

		//シングルトン維持
		private static JuliusManager instance = null;

		/// <summary>
		/// When true, Initialize takes its leading options from SetDebugOptions instead of the
		/// asset-bundle parameter text.
		/// </summary>
		public bool isDebug;

		private float initTime;
		/// <summary>
		/// Fixed values for the AI mode, used by ChangeTailmargin(bool) and ChangeRejectLongAI;
		/// Initialize does not overwrite them.
		/// </summary>
		private int tailmarginAI = 2500;
		private int rejectLongAI = 20000;

		//ステータス取得
		public static bool IsRecording()
		{
			// Start is excluded, so this is false until the engine has reported the start of
			// speech.
			return isStatus == Status.Recognition || isStatus == Status.ToEnd || isStatus == Status.End;
		}

		//Julius認識結果
		private static JuliusResult juliusResult;

		//Start
		private void Start()
		{
			// Quitting during Start or Recognition is cancelled and replaced by a stop coroutine
			// that quits again afterwards; in the other active states the engine is released
			// before the quit proceeds.
			Application.wantsToQuit += () =>
			{
				if (isStatus == Status.Start || isStatus == Status.Recognition)
				{
					StartCoroutine(EndCheck());
					return false;
				}
				if (isStatus == Status.Initialize || isStatus == Status.ToEnd || isStatus == Status.End)
				{
					JuliusInterface.Release();
				}
				return true;
			};
		}

		/// <summary>
		/// StopAsync(true) skips the stop delay; once the status has left ToEnd, the second quit
		/// request passes through the wantsToQuit handler with status End, which releases the
		/// engine.
		/// </summary>
		private IEnumerator EndCheck()
		{
			yield return StopAsync(true);
			Application.Quit();
		}

		//インスタンス作成
		public static JuliusManager Instance
		{
			get
			{
				// Reuses any JuliusManager already in the scene; otherwise, in play mode only, one
				// is added to the PlayData object and gets its callbacks registered and its result
				// cleared.
				if (instance == null)
				{
					instance = (JuliusManager)FindObjectOfType(typeof(JuliusManager));
					if (instance == null && Application.isPlaying)
					{
						instance = PlayData.Instance.gameObject.AddComponent<JuliusManager>();
						instance.SetInterface();
						instance.GetResult().Initialize();
					}
				}
				return instance;
			}
		}

		//各関数のコールバック先をJuliusInterfaceに処理させる
		public void SetInterface()
		{
			// Each lambda routes a native engine event to a private handler here; CallbackRegist
			// is called last so that every handler is already set when registration happens.
			JuliusInterface.SetCallbackEventSpeechReady(() => { SpeechReady(); });
			JuliusInterface.SetCallbackEventSpeechStart(() => { SpeechStart(); });
			JuliusInterface.SetCallbackEventSpeechStop(() => { SpeecStop(); });
			JuliusInterface.SetCallbackEventRecBegin(() => { RecBegin(); });
			JuliusInterface.SetCallbackEventRecEnd(() => { RecEnd(); });

			JuliusInterface.SetCallbackEventLogOutput((string error, string message) => { LogOutput(error, message); });
			JuliusInterface.SetCallbackEventErrorOutput((string error, string message) => { ErrorOutput(error, message); });
			JuliusInterface.SetCallbackEventAdinCaptured((short[] inLists) => { AdinCaptured(inLists); });

			JuliusInterface.SetCallbackEventAudioStandby((int sfreq) => { AudioStandby(sfreq); });
			JuliusInterface.SetCallbackEventAudioBegin(() => { AudioBegin(); });
			JuliusInterface.SetCallbackEventAudioEnd(() => { AudioEnd(); });
			JuliusInterface.SetCallbackEventAudioTerminate(() => { AudioTerminate(); });
			JuliusInterface.SetCallbackEventAudioRead((short[] buffer, int sampnum) => { return AudioRead(buffer, sampnum); });

			JuliusInterface.SetCallbackEventResultListPass1((string[] str, string[] phono, float[] confidence) => { ResultListPass1(str, phono, confidence); });
			JuliusInterface.SetCallbackEventResultListPass2((string[] str, string[] phono, float[] confidence) => { ResultListPass2(str, phono, confidence); });

			JuliusInterface.CallbackRegist();
		}

		//追加するデバッグオプションをセットしておく
		public void SetDebugOptions(string inOptions)
		{
			// Only read by Initialize and only when isDebug is true, so it must be set before
			// Initialize.
			isDebugOptions = inOptions;
		}

		//入力ゲインをセットしておく
		public void SetInputScale(float scale)
		{
			// Stored only; StartAsync passes it to the engine at the start of each recognition.
			inputScalse = scale;
		}

		//パラメータの取得
		public string GetParameter(bool inAGC)
		{
			string str = "";

			// The returned text depends only on the mic boost setting; the inAGC argument does not
			// affect the result.
			if (PlayData.Instance.isMicBoostEnabled) //マイクブーストON
			{
				str = DataManager.Instance.GetJuliusParameterMicBoost(DataManager.JuliusParameter.Android).text; //マイクブーストテキストを取得
			}
			else
			{
				str = DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.Android).text;
			}
			
			return str;
		}

		public string GetVoiceLevelParameter(bool inAGC)
		{
			return DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.VoiceLevel_Android).text; //音声レベルを取得
		}

		/// <summary>
		/// 初期化してください
		/// </summary>
		public void Initialize()
		{
			Debug.Log("JuliusManager_Initialize");

			bool errorFlag = false;
			// The flag here means Initialize may proceed: it is set for Non, Initialize and End,
			// so an Initialize during Start, Recognition or ToEnd only logs.
			switch (isStatus)
			{
				case Status.Non:
					errorFlag = true;
					break;
				case Status.Initialize:
					errorFlag = true;
					break;
				case Status.End:
					errorFlag = true;
					break;
			}

			if (errorFlag)
			{
				//ノイズ除去スイッチ.
				//新関数（RnNoise）対応
				bool bAGC = true;
				// bAGC turns false for system versions from 13.0 up to but not including 13.2, and
				// is then handed to the parameter getters.
				float osVersion = IOSVersion.GetSystemVersion();
				Debug.Log("iOSversion :" + osVersion);
				if (osVersion >= NON_AGC_IOS_MORE && osVersion < NON_AGC_IOS_LESS)
				{
					bAGC = false;
				}

				// Clears the shared result before the engine is rebuilt.
				JuliusResult.GetInstance().Initialize();

				// The Julius asset bundle stays loaded for the whole option and data assembly and
				// is unloaded after the try block, whether or not initialization succeeded.
				DataManager.Instance.LoadJuliusAssetBundle();

				/*
				* -tailmargin ; ここに引数を羅列することで、値を変更できます。
				*/
				string str = "";
				if (isDebug)
				{
					str = isDebugOptions;
				}
				else
				{
					str = GetParameter(bAGC);
				}

				string voice_level = "";

				// 音声認識レベルを切り替える機能を作成する
				if (PlayData.Instance.isDebugBuild) // デバッグビルドの場合
				{
					string tempParam = GetVoiceLevelParameter(bAGC); // AssetBundleから値を取得する
					Debug.Log("array:" + tempParam);
					if (string.IsNullOrEmpty(tempParam))
					{
						// The default string splits on ',' into five entries, and the mic level
						// picks one; level 0 gives " -lv 1750 -zc 80". An index outside the list
						// throws, and this code is outside the try block.
						voice_level = RECOGNITION_VOICE_LEVEL_DEFAULT.ToString().Split(',')[PlayData.Instance.m_iMicRecognitionLv]; //値が取得出来なかった場合はデフォルト値を利用する
					}
					else
					{
						voice_level = tempParam.Split(',')[PlayData.Instance.m_iMicRecognitionLv].ToString(); //値を「 ,」でリスト化して、指定した要素にアクセスする
					}

					// On the first debug run the selected entry is split on spaces; for " -lv 1750
					// -zc 80" that gives ["", "-lv", "1750", "-zc", "80"], so index 2 is the level
					// 1750 and index 4 is the zero-cross value 80.
					if (PlayData.Instance.DebugJuliusSoundLv == -1 || PlayData.Instance.DebugJuliusSoundZc == -1) //初回限定の値取得
					{
						string[] results = voice_level.Split(' ');
						foreach (string str2 in results)
						{
							Debug.Log("args:" + str2);
						}
						PlayData.Instance.DebugJuliusSoundLv = int.Parse(results[2]);
						PlayData.Instance.DebugJuliusSoundZc = int.Parse(results[4]);
					}
					else
					{
						// Later debug runs rebuild the option from the stored values, so values
						// edited at runtime override the asset entry.
						voice_level = string.Format(" -lv {0} -zc {1}", PlayData.Instance.DebugJuliusSoundLv, PlayData.Instance.DebugJuliusSoundZc);
					}
				}

				/* ---------------------- デフォルト -------------------------------- */
				string addDefaultParam = " -tailmargin " + DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.Tailmargin_Default).text;

				/* ---------------------- オートモード -------------------------------- */
				//短文（なし、はい、おしえて、もどる、1～5わ/じ/の/の月/段）
				if (!int.TryParse(DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.Tailmargin_Short).text, out tailmarginShort))
				{
					// TryParse writes 0 to the out field on failure, so each fallback must
					// reassign the default explicitly; non-numeric text gives 600 here.
					tailmarginShort = TAIL_MARGIN_DEFAULT_VALUE_SHORT;
				}

				//長文（全点問題以外の文章すべて）
				if (!int.TryParse(DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.Tailmargin_Long).text, out tailmarginLong))
				{
					tailmarginLong = TAIL_MARGIN_DEFAULT_VALUE_LONG;
				}

				/* ---------------------- マニュアルモード -------------------------------- */
				var manualParam = DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.Tailmargin_ManualMode);
				// This parameter alone is checked for null, so a missing manual-mode entry falls
				// back to 19000 instead of throwing.
				if (manualParam == null || !int.TryParse(manualParam.text, out tailmarginManual))
				{
					tailmarginManual = TAIL_MARGIN_DEFAULT_VALUE_MANUAL;
				}

				//全点ボタン問題	
				if (DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.Tailmargin_Multiple_Choice_Mode).text.Equals("short"))
				{
					// The comparison is exact and case-sensitive; any other text, including
					// "Short", selects mode 1.
					tailmarginMultipleChoiceMode = 0;
				}
				else
				{
					tailmarginMultipleChoiceMode = 1;
				}

				//停止ディレイ.
				if (!int.TryParse(DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.ManualMode_Stop_Delay).text, out m_iManualmode_stop_delay))
				{
					m_iManualmode_stop_delay = MANUALMODE_STOP_DELAY_DEFAULT_VALUE;
				}

				string rejectLongAuto_str = " -rejectlong " + DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.Tailmargin_Default).text;
				// Both reject-long values are only stored here and are sent later by
				// ChangeRejectLong.
				if (!int.TryParse(DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.RejectLong_Auto).text, out rejectLong_Auto))
				{
					rejectLong_Auto = REJECT_LONG_DEFAULT_VALUE_AUTO;
				}

				if (!int.TryParse(DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.RejectLong_Manual).text, out rejectLong_Manual))
				{
					rejectLong_Manual = REJECT_LONG_DEFAULT_VALUE_MANUAL;
				}

				// Spaces in the cache path become '"' so that the later Split(' ') keeps each path
				// as one argument; the loop inside the try turns them back into spaces.
				string pathSt = FileUtil.GetTemporaryCachePath();
				pathSt = pathSt.Replace(" ", "\"");

				string appendOptionStr = "-h ";
				appendOptionStr += pathSt + "/bin_mix_hmmdefs_mono16_train5 ";
				appendOptionStr += "-htkconf ";
				appendOptionStr += pathSt + "/config_endz_mono16_train5 ";
				// Acoustic model options depend on two flags: with the child check and the
				// model-control flag both on, a tied-list option and the PTM common text are
				// added, otherwise only the matching common text is.
				if (PlayData.Instance.isisChildCheckEnabled)
				{
					if (PlayData.Instance.KJEAcousticModelControlFlag)
					{
						appendOptionStr += "-hlist ";
						appendOptionStr += pathSt + "/mix_tiedlist ";
						appendOptionStr += DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.CommonKjePTM).text;
					}
					else
					{
						appendOptionStr += DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.CommonKje).text;
					}
				}
				else
				{
					appendOptionStr += DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.Common).text;
				}
				appendOptionStr += "-dfa ";
				appendOptionStr += pathSt + "/mix_dict.dfa ";
				appendOptionStr += "-v ";
				appendOptionStr += pathSt + "/mix_dict.dict ";
				appendOptionStr += DataManager.Instance.GetJuliusParameter(DataManager.JuliusParameter.RNNoise).text;
				appendOptionStr += " -48";

				// Options are concatenated with no separators added, so each part must carry its
				// own spacing; the leading space makes the first split element empty.
				var options = " " + str + appendOptionStr + voice_level + addDefaultParam;
				//--------------------------------------
				if (PlayData.Instance.isDebugBuild)
				{
					Debug.Log("optionsIndividual:[" + str + "]");
					Debug.Log("optionsAdd:[" + appendOptionStr + "]");
					Debug.Log("voice_level:[" + voice_level + "]");
					Debug.Log("tailmargin_default:[" + addDefaultParam + "]");
					Debug.Log("options:" + options);
				}
				try
				{
					// Every split element, empty ones included, is passed, and num counts them
					// all.
					string[] optionArray = options.Split(' ');
					int num = optionArray.Length;
					for (int i = 0; i < num; i++)
					{
						//iOSではディレクトリ中に空白が入るとエラーとなる。
						if (optionArray[i].Contains("\""))
						{
							optionArray[i] = optionArray[i].Replace("\"", " ");
						}
					}

					Debug.Log("Julius初期化");

					// The child-check flag selects which model data and config bytes are sent; a
					// null asset here throws and is reported through the catch.
					byte[] dict = null;
					if (PlayData.Instance.isisChildCheckEnabled)
					{
						dict = DataManager.Instance.GetJuliusMixKje();
					}
					else
					{
						dict = DataManager.Instance.GetJuliusMix();
					}

					int dict_size = dict.Length;

					byte[] dfa = null;
					if (PlayData.Instance.isisChildCheckEnabled)
					{
						dfa = DataManager.Instance.GetJuliusConfigKje();
					}
					else
					{
						dfa = DataManager.Instance.GetJuliusConfig();
					}

					int dfa_size = dfa.Length;

					string hlistStr = null;
					int hlist_size = 0;
					byte[] gshmmData = null;
					int gshmm_size = 0;
					// Tied-list and GSHMM data are only loaded when both the model-control flag
					// and the child-check flag are set; otherwise they stay null with size 0.
					if (PlayData.Instance.KJEAcousticModelControlFlag)
					{
						if (PlayData.Instance.isisChildCheckEnabled)
						{
							var hlistTextAsset = DataManager.Instance.GetJuliusHlistKje();
							hlistStr = hlistTextAsset.text;
							hlist_size = hlistTextAsset.bytes.Length;
						}

						if (PlayData.Instance.isisChildCheckEnabled)
						{
							gshmmData = DataManager.Instance.GetJuliusGSHMMKje();
							gshmm_size = gshmmData.Length;
						}
					}
	
					var dictionaryAsset = PlayData.Instance.isisChildCheckEnabled ? DataManager.Instance.GetJuliusDictKje() : DataManager.Instance.GetJuliusDict();
					var dictionaryStr = dictionaryAsset.text;
					var dictionarySize = dictionaryAsset.bytes.Length;
					var dfaAsset = DataManager.Instance.GetJulusDfa();
					var dfaStr = dfaAsset.text;
					var dfaSize = dfaAsset.bytes.Length;

					var ret = 0;
					// Each model file is passed as a name, its content and its byte length; a
					// return of 0 means success and anything else is recorded as an Init error.
					ret = JuliusInterface.Initialize(
						num, optionArray,
						"bin_mix_hmmdefs_mono16_train5", dict, dict_size,
						"config_endz_mono16_train5", dfa, dfa_size,
						"mix_tiedlist", hlistStr, hlist_size,
						"bin_mix_gshmm", gshmmData, gshmm_size,
						"mix_dict.dict", dictionaryStr, dictionarySize,
						"mix_dict.dfa", dfaStr, dfaSize,
						false);

					if (ret != 0)
					{
						ActionError(Error.Init, "初期化のパラメータ不備 " + ret.ToString());
						Debug.Log("Error : " + options);
					}
					else
					{
						Debug.Log("Status: " + isStatus + " → " + "Initialize" + " に変更");
						// Success is the only path to Initialize here, and it also clears a stop
						// flag and error left from an earlier session.
						isStatus = Status.Initialize;
						isStop = false;
						isError = null;
					}
				}
				catch (Exception ex)
				{
					ActionError(Error.Init, "初期化失敗:" + ex.Message);
				}

				// Runs after the catch too, so the bundle is released even when initialization
				// threw.
				DataManager.Instance.UnLoadJuliusAssetBundle();
			}
			else
			{
				// Reached during Start, Recognition or ToEnd; no state changes.
				Debug.Log("Juliusの状態がNonではない " + isStatus.ToString());
			}
		}

		// 2.0.0
		private void ActionError(Error inError, string sub)
		{
			// Overwrites isError with the new error, so only the most recent failure is kept.
			Debug.Log(inError.ToString() + " : " + sub);
			isError = inError.ToString() + " : " + sub;
		}

		/// <summary>
		/// csvリストから辞書読み込み
		/// </summary>
		public bool ExistsDictionaryFile(string name, string dict, DataManager.ScenarioType inType = DataManager.ScenarioType.Quest)
		{
			// In quest debug mode the check is that both debug texts are non-empty; otherwise it
			// is that both assets were found. The dict asset depends on the child-check flag, and
			// the dfa asset is the same for both.
			Debug.Log("ExistsDictionaryFile:name=" + name);
			Debug.Log("ExistsDictionaryFile:dict=" + dict);

			//辞書ファイルデバッグ
			if (PlayData.Instance.isQuestDebug)
			{
				string dictText = string.Empty;
				if (PlayData.Instance.isisChildCheckEnabled)
				{
					dictText = DataManager.Instance.GetScenarioDictKjeDeubg(name, dict);
				}
				else
				{
					dictText = DataManager.Instance.GetScenarioDictDeubg(name, dict);
				}
				string dfaText = DataManager.Instance.GetScenarioDfaDebug(name, dict);
				bool ret = true;
				if (string.IsNullOrEmpty(dictText))
					ret = false;
				if (string.IsNullOrEmpty(dfaText))
					ret = false;
				return ret;
			}


			//辞書ファイル読み込み.
			TextAsset dictAsset = null;
			if (PlayData.Instance.isisChildCheckEnabled)
			{
				dictAsset = DataManager.Instance.GetScenarioDictKje(name, dict, inType);
			}
			else
			{
				dictAsset = DataManager.Instance.GetScenarioDict(name, dict, inType);
			}
			TextAsset dfaAsset = DataManager.Instance.GetScenarioDfa(name, dict, inType);

			return dictAsset != null && dfaAsset != null;
		}

		/// <summary>
		/// csvリストから辞書読み込み
		/// </summary>
		public bool ExistsDictionaryFile(int inPackId, int inDictId)
		{
			// Same check as the name-based overload, keyed by pack and dictionary ids.
			Debug.Log("ExistsDictionaryFile2:inPackId=" + inPackId);
			Debug.Log("ExistsDictionaryFile2:inDictId=" + inDictId);

			//辞書ファイルデバッグ
			if (PlayData.Instance.isQuestDebug)
			{
				string dictText = string.Empty;
				if (PlayData.Instance.isisChildCheckEnabled)
				{
					dictText = DataManager.Instance.GetSayItDictKjeDeubg(inPackId, inDictId);
				}
				else
				{
					dictText = DataManager.Instance.GetSayItDictDeubg(inPackId, inDictId);
				}
				string dfaText = DataManager.Instance.GetSayItDfaDebug(inPackId, inDictId);
				bool ret = true;
				if (string.IsNullOrEmpty(dictText))
					ret = false;
				if (string.IsNullOrEmpty(dfaText))
					ret = false;
				return ret;
			}


			TextAsset dictAsset = null;
			//辞書ファイル読み込み.
			if (PlayData.Instance.isisChildCheckEnabled)
			{
				dictAsset = DataManager.Instance.GetSayItDictKje(inPackId, inDictId);
			}
			else
			{
				dictAsset = DataManager.Instance.GetSayItDict(inPackId, inDictId);
			}

			TextAsset dfaAsset = DataManager.Instance.GetSayItDfa(inPackId, inDictId);

			return dictAsset != null && dfaAsset != null;
		}

		/// <summary>
		/// csvリストから辞書読み込み
		/// </summary>
		public bool ExistsDictionaryFile(int questId)
		{
			//辞書ファイルデバッグ
			if (PlayData.Instance.isQuestDebug)
			{
				// In quest debug mode this overload always reports false, matching
				// SetDictionary(int), which also does nothing in that mode.
				return false;
			}

			//辞書ファイル読み込み.
			TextAsset dictAsset = null;
			if (PlayData.Instance.isisChildCheckEnabled)
			{
				dictAsset = DataManager.Instance.GetSpkngTrDictKje(questId);
			}
			else
			{
				dictAsset = DataManager.Instance.GetSpkngtTrDict(questId);
			}

			TextAsset dfaAsset = DataManager.Instance.GetSpkngTrDfa(questId);

			return dictAsset != null && dfaAsset != null;
		}

		/// <summary>
		/// 2.0.0
		/// csvリストから辞書読み込み
		/// </summary>
		public bool ExistsDictionaryFileORG(int questId, int inCnt)
		{
			// Looks up the variant selected by questId and inCnt; like the quest overload, it
			// returns false in quest debug mode.
			Debug.Log("ExistsDictionaryFileORG:questId=" + questId);
			Debug.Log("ExistsDictionaryFileORG:inCnt=" + inCnt);

			//辞書ファイルデバッグ
			if (PlayData.Instance.isQuestDebug)
			{
				return false;
			}

			//辞書ファイル読み込み.
			TextAsset dictAsset = null;
			if (PlayData.Instance.isisChildCheckEnabled)
			{
				dictAsset = DataManager.Instance.GetSpkngTrDictKjeORG(questId, inCnt);
			}
			else
			{
				dictAsset = DataManager.Instance.GetSpkngtTrDictORG(questId, inCnt);
			}

			TextAsset dfaAsset = DataManager.Instance.GetSpkngTrDfaORG(questId, inCnt);

			return dictAsset != null && dfaAsset != null;
		}

		/// <summary>
		/// csvリストから辞書読み込み
		/// </summary>
		public void SetDictionary(string name, string dict, DataManager.ScenarioType inType = DataManager.ScenarioType.Quest)
		{
			// Grammars can only be added in Initialize; in any other state the call just records a
			// DictTimeLoad error.
			if (isStatus == Status.Initialize)
			{
				//辞書ファイルデバッグ
				if (PlayData.Instance.isQuestDebug)
				{
					Debug.Log("SetDict 1" + name + ":" + dict);
					string dictText = string.Empty;
					if (PlayData.Instance.isisChildCheckEnabled)
					{
						dictText = DataManager.Instance.GetScenarioDictKjeDeubg(name, dict);
					}
					else
					{
						dictText = DataManager.Instance.GetScenarioDictDeubg(name, dict);
					}
					string dfaText = DataManager.Instance.GetScenarioDfaDebug(name, dict);
					var dictName = dict + ".dict";
					var dictStr = dictText;
					// The debug branch passes string lengths (character counts) as sizes, while
					// the asset branch passes byte counts.
					var dictSize = dictText.Length;
					var dfaName = dict + ".dfa";
					var dfaStr = dfaText;
					var dfaSize = dfaText.Length;

					Debug.Log("SetDict 2" + dict + ":" + dictName + ":" + dictStr + ":" + dictSize + ":" + dfaName + ":" + dfaStr + ":" + dfaSize);

					var ret = JuliusInterface.AddGrammar(dict, dictName, dictStr, dictSize, dfaName, dfaStr, dfaSize);

					if (ret == 0)
					{
						// List.Add does not check for duplicates, so registering the same id twice
						// lists it twice.
						m_loadDictionarys.Add(dict);
					}
					else
					{
						ActionError(Error.DictTimeLoad, "辞書登録失敗 戻り：" + ret.ToString() + " " + name + ":" + dict);
					}

					return;
				}

				Debug.Log("SetDict " + name + ":" + dict);

				//辞書ファイル読み込み.
				TextAsset dictAsset = null;
				if (PlayData.Instance.isisChildCheckEnabled)
				{
					dictAsset = DataManager.Instance.GetScenarioDictKje(name, dict, inType);
				}
				else
				{
					dictAsset = DataManager.Instance.GetScenarioDict(name, dict, inType);
				}

				TextAsset dfaAsset = DataManager.Instance.GetScenarioDfa(name, dict, inType);
				var dictName1 = dict + ".dict";
				// A missing asset makes .text throw here, so callers are expected to check
				// ExistsDictionaryFile first.
				var dictStr1 = dictAsset.text;
				var dictSize1 = dictAsset.bytes.Length;
				var dfaName1 = dict + ".dfa";
				var dfaStr1 = dfaAsset.text;
				var dfaSize1 = dfaAsset.bytes.Length;

				var ret1 = JuliusInterface.AddGrammar(dict, dictName1, dictStr1, dictSize1, dfaName1, dfaStr1, dfaSize1);

				if (ret1 == 0)
				{
					m_loadDictionarys.Add(dict);
				}
				else
				{
					ActionError(Error.DictTimeLoad, "辞書登録失敗 戻り：" + ret1.ToString() + " " + name + ":" + dict);
				}

				return;
			}
			ActionError(Error.DictTimeLoad, "辞書登録失敗：" + name + ":" + dict);
		}

		/// <summary>
		/// csvリストから辞書読み込み
		/// </summary>
		public void SetDictionary(string name, byte[] dict, byte[] dfa)
		{
			if (isStatus == Status.Initialize)
			{
				// The bytes are decoded as ASCII, so any byte above 127 becomes '?' in the grammar
				// text, while the size passed is still the raw byte count.
				var encoding = Encoding.GetEncoding("ASCII");
				var dictName = name + ".dict";
				var dictStr = encoding.GetString(dict);
				var dictSize = dict.Length;
				var dfaName = name + ".dfa";
				var dfaStr = encoding.GetString(dfa);
				var dfaSize = dfa.Length;
				Debug.Log("SetDict 2 " + name + ":" + dictName + ":" + dictStr + ":" + dictSize + ":" + dfaName + ":" + dfaStr + ":" + dfaSize);
				Debug.Log(BitConverter.ToString(dict));
				var ret = JuliusInterface.AddGrammar(name, dictName, dictStr, dictSize, dfaName, dfaStr, dfaSize);

				if (ret == 0)
				{
					m_loadDictionarys.Add(name);
				}
				else
				{
					ActionError(Error.DictTimeLoad, "辞書登録失敗 戻り：" + ret.ToString() + " " + name);
				}

				return;
			}
			ActionError(Error.DictTimeLoad, "辞書登録失敗：" + name);
		}

		/// <summary>
		/// 辞書登録
		/// </summary>
		public void SetDictionary(int inPackId, int inDictId)
		{
			if (isStatus == Status.Initialize)
			{
				//辞書ファイルデバッグ
				if (PlayData.Instance.isQuestDebug)
				{
					Debug.Log("SetDict 1" + inPackId + ":" + inDictId);
					string dictText = string.Empty;
					if (PlayData.Instance.isisChildCheckEnabled)
					{
						dictText = DataManager.Instance.GetSayItDictKjeDeubg(inPackId, inDictId);
					}
					else
					{
						dictText = DataManager.Instance.GetSayItDictDeubg(inPackId, inDictId);
					}
					string dfaText = DataManager.Instance.GetSayItDfaDebug(inPackId, inDictId);
					// The integer id becomes the grammar name and file stem; id 5 registers "5"
					// with "5.dict" and "5.dfa".
					var dictName = inDictId + ".dict";
					var dictStr = dictText;
					var dictSize = dictText.Length;
					var dfaName = inDictId + ".dfa";
					var dfaStr = dfaText;
					var dfaSize = dfaText.Length;

					Debug.Log("SetDict 2" + dictName + ":" + dfaName);

					var ret = JuliusInterface.AddGrammar(inDictId.ToString(), dictName, dictStr, dictSize, dfaName, dfaStr, dfaSize);

					if (ret == 0)
					{
						m_loadDictionarys.Add(inDictId.ToString());
					}
					else
					{
						ActionError(Error.DictTimeLoad, "辞書登録失敗 戻り：" + ret.ToString() + " " + inPackId + ":" + inDictId);
					}

					return;
				}

				Debug.Log("SetDict " + inPackId + ":" + inDictId);

				TextAsset dictAsset = null;
				//辞書ファイル読み込み.
				if (PlayData.Instance.isisChildCheckEnabled)
				{
					dictAsset = DataManager.Instance.GetSayItDictKje(inPackId, inDictId);
				}
				else
				{
					dictAsset = DataManager.Instance.GetSayItDict(inPackId, inDictId);
				}

				TextAsset dfaAsset = DataManager.Instance.GetSayItDfa(inPackId, inDictId);
				var dictName1 = inDictId + ".dict";
				var dictStr1 = dictAsset.text;
				var dictSize1 = dictAsset.bytes.Length;
				var dfaName1 = inDictId + ".dfa";
				var dfaStr1 = dfaAsset.text;
				var dfaSize1 = dfaAsset.bytes.Length;
				var ret1 = JuliusInterface.AddGrammar(inDictId.ToString(), dictName1, dictStr1, dictSize1, dfaName1, dfaStr1, dfaSize1);

				if (ret1 == 0)
				{
					m_loadDictionarys.Add(inDictId.ToString());
					Debug.Log("[" + inDictId + "] を辞書登録に成功");
				}
				else
				{
					ActionError(Error.DictTimeLoad, "辞書登録失敗 戻り値: " + ret1.ToString() + " PackId: " + inPackId.ToString() + " DictId: " + inDictId.ToString());
				}

				return;
			}
			ActionError(Error.DictTimeLoad, "辞書登録失敗：" + inPackId + ":" + inDictId);
		}

		/// <summary>
		/// 辞書登録
		/// </summary>
		public void SetDictionary(int inQuestId)
		{
			if (isStatus == Status.Initialize)
			{

				//辞書ファイルデバッグ
				if (PlayData.Instance.isQuestDebug)
				{
					return;
				}

				Debug.Log("SetDict " + inQuestId);

				TextAsset dictAsset = null;
				//辞書ファイル読み込み.
				if (PlayData.Instance.isisChildCheckEnabled)
				{
					dictAsset = DataManager.Instance.GetSpkngTrDictKje(inQuestId);
				}
				else
				{
					dictAsset = DataManager.Instance.GetSpkngtTrDict(inQuestId);
				}

				TextAsset dfaAsset = DataManager.Instance.GetSpkngTrDfa(inQuestId);
				var dictName1 = inQuestId + ".dict";
				var dictStr1 = dictAsset.text;
				var dictSize1 = dictAsset.bytes.Length;
				var dfaName1 = inQuestId + ".dfa";
				var dfaStr1 = dfaAsset.text;
				var dfaSize1 = dfaAsset.bytes.Length;
				var ret1 = JuliusInterface.AddGrammar(inQuestId.ToString(), dictName1, dictStr1, dictSize1, dfaName1, dfaStr1, dfaSize1);

				if (ret1 == 0)
				{
					m_loadDictionarys.Add(inQuestId.ToString());
					Debug.Log("[" + inQuestId + "] を辞書登録に成功");
				}
				else
				{
					ActionError(Error.DictTimeLoad, "辞書登録失敗 戻り値: " + ret1.ToString() + " QuestId: " + inQuestId.ToString());
				}

				return;
			}
			ActionError(Error.DictTimeLoad, "辞書登録失敗：" + inQuestId);
		}

		/// <summary>
		/// 辞書登録
		/// </summary>
		public void SetDictionaryORG(int inQuestId, int inCnt)
		{
			if (isStatus == Status.Initialize)
			{

				//辞書ファイルデバッグ
				if (PlayData.Instance.isQuestDebug)
				{
					return;
				}

				Debug.Log("SetDict " + inQuestId);

				TextAsset dictAsset = null;
				//辞書ファイル読み込み.
				if (PlayData.Instance.isisChildCheckEnabled)
				{
					dictAsset = DataManager.Instance.GetSpkngTrDictKjeORG(inQuestId, inCnt);
				}
				else
				{
					dictAsset = DataManager.Instance.GetSpkngtTrDictORG(inQuestId, inCnt);
				}

				TextAsset dfaAsset = DataManager.Instance.GetSpkngTrDfaORG(inQuestId, inCnt);
				// The grammar id joins both numbers, so quest 12 with count 3 registers "12_3"
				// with "12_3.dict" and "12_3.dfa".
				string id = string.Format("{0}_{1}", inQuestId, inCnt);
				var dictName1 = id + ".dict";
				var dictStr1 = dictAsset.text;
				var dictSize1 = dictAsset.bytes.Length;
				var dfaName1 = id + ".dfa";
				var dfaStr1 = dfaAsset.text;
				var dfaSize1 = dfaAsset.bytes.Length;
				var ret1 = JuliusInterface.AddGrammar(id, dictName1, dictStr1, dictSize1, dfaName1, dfaStr1, dfaSize1);

				if (ret1 == 0)
				{
					m_loadDictionarys.Add(id);
					Debug.Log("[" + id + "] を辞書登録に成功");
				}
				else
				{
					ActionError(Error.DictTimeLoad, "辞書登録失敗 戻り値: " + ret1.ToString() + " QuestId: " + inQuestId.ToString());
				}

				return;
			}
			ActionError(Error.DictTimeLoad, "辞書登録失敗：" + inQuestId);
		}

		/// <summary>
		/// csvリストから辞書読み込み
		/// </summary>
		public bool EnableDictionary(string dict)
		{
			bool ret = true;

			//読み込まれた辞書を有効化
			if (isStatus == Status.Initialize)
			{
				// On success this dictionary becomes the recorded enabled one, replacing any
				// earlier name, whether or not that one is still active in the engine.
				var deleteRet = JuliusInterface.ActivateGrammar(dict);
				if (deleteRet == 0)
				{
					m_enableDictionary = dict;
					Debug.Log("[" + dict + "] の辞書有効化に成功");
				}
				else
				{
					ret = false;
					ActionError(Error.DictTimeLoad, "辞書有効化失敗 戻り値: " + deleteRet.ToString() + " 辞書ID: " + dict);
				}
			}
			else
			{
				ret = false;
				ActionError(Error.DictTimeLoad, "辞書有効化失敗 辞書ID: " + dict + " (Julius: " + isStatus.ToString() + ")");
			}

			return ret;
		}

		public void DisableDictionary(string dict)
		{

			//読み込まれた辞書を無効化
			if (isStatus == Status.Initialize)
			{
				var deleteRet = JuliusInterface.DeactivateGrammar(dict);
				if (deleteRet == 0)
				{
					// Clears the recorded name whichever dictionary was deactivated.
					m_enableDictionary = "";
					Debug.Log("[" + dict + "] の辞書無効化に成功");
				}
				else
				{
					ActionError(Error.DictTimeLoad, "辞書無効化失敗 戻り値: " + deleteRet.ToString() + " 辞書ID: " + dict);
				}
			}
			else
			{
				ActionError(Error.DictTimeLoad, "辞書無効化失敗 辞書ID: " + dict + " (Julius: " + isStatus.ToString() + ")");
			}

		}

		public void DelDictionary(string name, string dict)
		{
			//辞書ファイル読み込み.
			if (isStatus == Status.Initialize)
			{
				// Removes the grammar from the engine only; nothing is removed from the loaded
				// list.
				var deleteRet = JuliusInterface.DeleteGrammar(dict);

				if (deleteRet != 0)
				{
					ActionError(Error.DictTimeLoad, "辞書削除失敗失敗 戻り：" + deleteRet.ToString() + " " + name + ":" + dict);
				}
			}
			else
			{
				ActionError(Error.DictTimeLoad, "辞書削除失敗失敗：" + name + ":" + dict);
			}
		}

		public void DelDictionary(int inPackId, string dict)
		{
			//辞書ファイル読み込み.
			if (isStatus == Status.Initialize)
			{
				var deleteRet = JuliusInterface.DeleteGrammar(dict);

				if (deleteRet != 0)
				{
					ActionError(Error.DictTimeLoad, "辞書削除失敗失敗 戻り：" + deleteRet.ToString() + " " + inPackId + ":" + dict);
				}
			}
			else
			{
				ActionError(Error.DictTimeLoad, "辞書削除失敗失敗：" + inPackId + ":" + dict);
			}
		}


		/// <summary>
		/// 2.0.0
		/// tailmargin.
		/// merge by debug_julius_tailmagin
		/// 音声認識の終了音を短くさせる機能
		/// </summary>
		public void ChangeTailmargin(string speechText, bool isAutoMode = true)
		{
			Debug.Log("Speech text => " + speechText);
			// The manual value is applied in any status, without the Initialize check used in auto
			// mode.
			if (!isAutoMode) //マニュアルモードはデフォルトに戻す
			{
				var ret = JuliusInterface.ChangeTailmargin(tailmarginManual); //マニュアルモードの終了音.
				if (ret != 0)
				{
					ActionError(Error.Exe, " : " + ret.ToString());
				}
				Debug.Log("tailmarginManual =  " + tailmarginManual.ToString());

				tailmarginSave = tailmarginManual;
			}
			else
			{
				// In auto mode nothing is sent unless the status is Initialize.
				if (isStatus == Status.Initialize)
				{
					//▼会話文で終了音が長くなる仕様
					//空白4つ以上.
					bool conversation_AI = speechText.Where(c => c == ' ').Count() >= 4;

					//カンマ.
					bool conversation_c = speechText.Contains(", ");

					//疑問符.
					bool conversation_q = speechText.Contains("? ");

					//感嘆符.
					bool conversation_e = speechText.Contains("! ");

					//ピリオドを1つ含む単語
					bool conversation_onevery_word = false;
					string[] texts = speechText.Split(' ');
					foreach (var text in texts)
					{
						if (text.Where(f => f == '.').Count() == 1 && System.Array.IndexOf(texts, text) < texts.Count())
						{
							conversation_onevery_word = true;
							break;
						}
					}

					if (conversation_AI || conversation_c || conversation_q || conversation_e || conversation_onevery_word) //会話文.
					{
						var ret = JuliusInterface.ChangeTailmargin(tailmarginLong);
						if (ret != 0)
						{
							ActionError(Error.Exe, " : " + ret.ToString());
						}
						Debug.Log("tailmarginLong =  " + tailmarginLong.ToString());

						// Stored so other code can read the margin last sent to the engine.
						tailmarginSave = tailmarginLong;
					}
					else
					{
						var ret = JuliusInterface.ChangeTailmargin(tailmarginShort);
						if (ret != 0)
						{
							ActionError(Error.Exe, " : " + ret.ToString());
						}
						Debug.Log("tailmarginShort =  " + tailmarginShort.ToString());

						tailmarginSave = tailmarginShort;
					}
				}
			}
		}

		/// <summary>
		/// 2.0.0
		/// tailmargin.
		/// merge by debug_julius_tailmagin
		/// 音声認識の終了音を短くさせる機能
		/// </summary>
		public void ChangeTailmargin(bool isAutoMode = true)
		{
			if (!isAutoMode) //マニュアルモードはデフォルトに戻す
			{
				var ret = JuliusInterface.ChangeTailmargin(tailmarginManual); //マニュアルモードの終了音.
				if (ret != 0)
				{
					ActionError(Error.Exe, " : " + ret.ToString());
				}
				Debug.Log("tailmarginManual =  " + tailmarginManual.ToString());

				tailmarginSave = tailmarginManual;
			}
			else
			{
				if (isStatus == Status.Initialize)
				{
					// Auto mode here ignores the text rules and uses the fixed AI margin, although
					// the log label says tailmarginLong.
					var ret = JuliusInterface.ChangeTailmargin(tailmarginAI); //AIモードの終了音.
					if (ret != 0)
					{
						ActionError(Error.Exe, " : " + ret.ToString());
					}
					Debug.Log("tailmarginLong =  " + tailmarginAI.ToString());

					tailmarginSave = tailmarginAI;
				}
			}
		}

		public void ChangeTailmargin(List<string> speechTextList, bool isAutoMode = true)
		{
			// The result starts at the short margin, becomes long when any text is conversational,
			// and returns to short only in mode 0 when at least one text is not conversational.
			int tailmarginChange = tailmarginShort;
			if (!isAutoMode) //マニュアルモード
			{
				tailmarginChange = tailmarginManual;
			}
			else //オートモード
			{
				if (isStatus == Status.Initialize)
				{
					bool conversation_flag_onlyShort = false;
					foreach (var speechText in speechTextList)
					{
						Debug.Log("Speech text => " + speechText);
						//▼会話文で終了音が長くなる仕様
						//空白4つ以上.
						bool conversation_AI = speechText.Where(c => c == ' ').Count() >= 4;

						//カンマ.
						bool conversation_c = speechText.Contains(", ");

						//疑問符.
						bool conversation_q = speechText.Contains("? ");

						//感嘆符.
						bool conversation_e = speechText.Contains("! ");

						//ピリオドを1つ含む単語
						bool conversation_onevery_word = false;
						string[] texts = speechText.Split(' ');
						foreach (var text in texts)
						{
							if (text.Where(f => f == '.').Count() == 1 && System.Array.IndexOf(texts, text) < texts.Count())
							{
								conversation_onevery_word = true;
								break;
							}
						}



						if (conversation_AI || conversation_c || conversation_q || conversation_e || conversation_onevery_word) //会話文.
						{
							tailmarginChange = tailmarginLong;
						}
						else
						{
							conversation_flag_onlyShort = true;
						}
					}

					if (tailmarginMultipleChoiceMode == 0 && conversation_flag_onlyShort)
					{
						tailmarginChange = tailmarginShort;
					}
				}
			}

			// Unlike the other overloads, the engine is always called here; in auto mode outside
			// Initialize, the short margin is sent.
			var ret = JuliusInterface.ChangeTailmargin(tailmarginChange);
			if (ret != 0)
			{
				ActionError(Error.Exe, " : " + ret.ToString());
			}
			Debug.Log("tailmargin(2) =  " + tailmarginChange.ToString());

			tailmarginSave = tailmarginChange;
		}

		/// <summary>
		/// Rejectlong
		/// </summary>
		public void ChangeRejectLong(bool isAutoMode = true)
		{
			// There is no status check; the auto or manual value stored by Initialize is sent as
			// is.
			int rejectLongChange = rejectLong_Auto;
			if (!isAutoMode) //マニュアルモードはデフォルトに戻す
			{
				rejectLongChange = rejectLong_Manual;
			}

			var ret = JuliusInterface.ChangeRejectLong(rejectLongChange);
			if (ret != 0)
			{
				ActionError(Error.Exe, " : " + ret.ToString());
			}
			Debug.Log("rejectLong =  " + rejectLongChange.ToString());
		}

		public void ChangeRejectLongAI(bool isAutoMode = true)
		{
			// The isAutoMode argument does not change the value; the fixed AI reject length is
			// always sent.
			int rejectLongChange = rejectLongAI;

			var ret = JuliusInterface.ChangeRejectLong(rejectLongChange);
			if (ret != 0)
			{
				ActionError(Error.Exe, " : " + ret.ToString());
			}
			Debug.Log("rejectLong =  " + rejectLongChange.ToString());
		}

		public bool StartJulius(bool withAudioOutput = false)
		{
			// Resets the resume flag and the volume for a new recognition, and records the start
			// time.
			isResume = false;
			isVolume = 0.0f;

			Debug.Log("StartJulius");
			Debug.Log("StartJulius初期化_" + Time.realtimeSinceStartup);
			initTime = Time.realtimeSinceStartup;
			bool errorFlag = false;
			// Starting is allowed from Initialize or End, so a finished recognition can restart
			// without calling Exit.
			if (isStatus == Status.Initialize)
			{
				errorFlag = true;
			}
			else if (isStatus == Status.End)
			{
				errorFlag = true;
			}
			if (errorFlag)
			{
				Debug.Log("Status: " + isStatus + " → " + "Start" + " に変更");
				isStatus = Status.Start;
				isStop = false;
				// Cleared here, before the worker starts, so a caller waiting for this recognition's
				// RecEnd does not read the previous one's.
				instance.GetResult().Initialize(); // インスタンス初期化
				Action ac = () =>
				{
					StartAsync();
				};
				// StartRecog blocks until recognition ends, so it runs on a worker thread. Every
				// engine callback, and the status change to End, can therefore arrive off the main
				// thread.
				System.Threading.Tasks.Task.Run(ac);
			}
			else
			{
				ActionError(Error.StartCall, "開始タイミングではない" + isStatus.ToString());
				return false;
			}
			return true;
		}

		private void StartAsync()
		{
			// Runs on the worker thread; the gain is applied just before the blocking StartRecog
			// call, so SetInputScale takes effect at the next start.
			JuliusInterface.ChangeInputScalingFactor(inputScalse);
			var ret = JuliusInterface.StartRecog();
			if (ret != 0)
			{
				ActionError(Error.Exe, " : " + ret.ToString());
			}

			Debug.Log("Status: " + isStatus + " → " + "End" + " に変更");
			// Set however StartRecog returned, which is what ends the StopAsync loop and lets
			// ClearAsync proceed.
			isStatus = Status.End;

			Debug.Log("Julius 終了 " + isStatus.ToString());
		}


		public void Stop(bool inResume = false)
		{
			// While a resume stop is pending, later stop calls are dropped so the restart is not
			// cancelled.
			if (isResume)
			{
				return;
			}
			if (inResume)
			{
				isResume = true;
			}
			else
			{
				isResume = false;
			}
			Debug.Log("Stop isResume:" + isResume);

			// Outside Start and Recognition nothing happens, except that the resume flag has
			// already been updated.
			if (isStatus == Status.Start || isStatus == Status.Recognition)
			{
				StartCoroutine(StopAsync());
			}
		}

		private IEnumerator StopAsync(bool isEnd = false)
		{
			//StopCallします
			if (!isEnd)
			{
				// With switching disabled, the default 300 ms delay becomes WaitForSeconds(0.3).
				if (!PlayData.Instance.isVoiceRecognitionSwitchingEnabled)//全点問題スキップ機能がOffの場合は遅延処理を行う.
				{
					yield return new WaitForSeconds(m_iManualmode_stop_delay / 1000.0f);
				}

			}
			// The status is checked again after the delay, since the worker or another stop may
			// have changed it meanwhile.
			if (isStatus == Status.Start || isStatus == Status.Recognition)
			{
				Debug.Log("Status: " + isStatus + " → " + "ToEnd" + " に変更");
				isStatus = Status.ToEnd;

				// StopRecog is repeated once per second until the worker thread leaves ToEnd by
				// setting End; an error is recorded for each failed attempt, and the loop keeps
				// waiting.
				while (isStatus == Status.ToEnd)
				{
					var ret = JuliusInterface.StopRecog();
					if (ret != 0)
					{
						ActionError(Error.End, "Juliusの停止に失敗 : " + ret.ToString());
						Debug.Log("Juliusの停止に失敗");
					}
					else
					{
						Debug.Log("Juliusの停止");
					}

					yield return new WaitForSeconds(1.0f);
				}
				Debug.Log("isResume:" + isResume);
				// The restart goes through StartJulius, which accepts End, so a resume stop comes
				// straight back into Start.
				if (isResume)
				{
					isResume = false;
					StartJulius(false);
				}
			}
		}

		public void Exit()
		{
			// Only End moves back to Initialize; this is required before dictionary changes after
			// a recognition, since they all require Initialize.
			if (isStatus == Status.End)
			{
				Debug.Log("Status: " + isStatus + " → " + "Initialize" + " に変更");
				isStatus = Status.Initialize;
			}
		}

		public void Clear()
		{
			// Idle states release at once. Start and Recognition request a stop and then wait in
			// ClearAsync for End, and ToEnd only waits. Either way the engine is released and the
			// status returns to Non.
			switch (isStatus)
			{
				case Status.Non:
					break;
				case Status.Initialize:
					JuliusInterface.Release();

					Debug.Log("Status: " + isStatus + " → " + "Non" + " に変更");
					isStatus = Status.Non;
					break;
				case Status.Start:
					Stop(false);
					StartCoroutine(ClearAsync());
					break;
				case Status.Recognition:
					Stop(false);
					StartCoroutine(ClearAsync());
					break;
				case Status.End:
					JuliusInterface.Release();

					Debug.Log("Status: " + isStatus + " → " + "Non" + " に変更");
					isStatus = Status.Non;
					break;
				case Status.ToEnd:
					StartCoroutine(ClearAsync());
					break;
			}

			// The dictionary records are cleared right away, even when the engine release is still
			// pending in ClearAsync.
			m_enableDictionary = "";
			m_loadDictionarys.Clear();
		}

		/// <summary>
		/// Waits until the recognition thread has moved the status to End, then releases the engine
		/// and resets to Non. It never completes if the status never reaches End.
		/// </summary>
		private IEnumerator ClearAsync()
		{
			while (isStatus != Status.End)
			{
				yield return null;
			}

			JuliusInterface.Release();

			Debug.Log("Status: " + isStatus + " → " + "Non" + " に変更");
			isStatus = Status.Non;
		}

		public JuliusResult GetResult()
		{
			// Created lazily and kept in a static field, so every component and callback shares
			// one result object.
			if (juliusResult == null)
			{
				juliusResult = new JuliusResult();
			}
			return juliusResult;
		}

		private void ErrorEvent(Error inError, string inMessage)
		{
			ActionError(inError, inMessage);
		}

		private void SpeechReady()
		{
			// Only recorded while in Start, so a ready event after speech has begun is ignored.
			if (isStatus == Status.Start)
			{
				Debug.Log("EventTime:SpeechReady_" + System.DateTime.Now);
				instance.GetResult().AddEventTime(JuliusResult.EventTime.SpeechReady, System.DateTime.Now);
			}
		}

		private void SpeechStart()
		{
			if (isStatus == Status.Start)
			{
				Debug.Log("EventTime:SpeechStart_" + System.DateTime.Now);
				// If the result rejects the event time, the status stays Start and no Recognition
				// transition happens.
				if (!instance.GetResult().AddEventTime(JuliusResult.EventTime.SpeechStart, System.DateTime.Now))
				{
					return;
				}
				Debug.Log("Status: " + isStatus + " → " + "Recognition" + " に変更");
				isStatus = Status.Recognition;
			}
		}

		private void SpeecStop()
		{
			// This runs in an engine callback, possibly on the worker thread, so it only sets
			// isStop; Update performs the stop on the main thread, where coroutines are started.
			if (isStatus == Status.Recognition || isStatus == Status.ToEnd)
			{
				Debug.Log("EventTime:SpeechStop_" + System.DateTime.Now);
				instance.GetResult().AddEventTime(JuliusResult.EventTime.SpeechStop, System.DateTime.Now);

				//Stopしてください。
				isStop = true;
				if (StopJuliusAction != null) StopJuliusAction();
			}
		}

		private void RecBegin()
		{
			// Recognition begin and end times are only recorded while recognizing or stopping.
			if (isStatus == Status.Recognition || isStatus == Status.ToEnd) 
			{
				Debug.Log("EventTime:RecStart_" + System.DateTime.Now);
				instance.GetResult().AddEventTime(JuliusResult.EventTime.RecStart, System.DateTime.Now);
			}
		}

		private void RecEnd()
		{
			if (isStatus == Status.Recognition || isStatus == Status.ToEnd)
			{
				Debug.Log("EventTime:RecEnd_" + System.DateTime.Now);
				instance.GetResult().AddEventTime(JuliusResult.EventTime.RecEnd, System.DateTime.Now);
			}
		}

		private void Update()
		{
			// Polls the flag that SpeecStop sets and calls Stop once per flag, clearing it first
			// so the next frame does not stop again.
			if (isStatus == Status.Recognition || isStatus == Status.ToEnd)
			{
				if (isStop)
				{
					Debug.Log("ストップ指示が別スレッドから飛んできたので止める");
					isStop = false;
					Stop(false);
				}
			}
		}

		private void LogOutput(string key, string message)
		{
			// Engine log and error messages are written to the Unity log only; they do not touch
			// isError.
			Debug.Log("UnityJulius Log : " + key + " : " + message);
		}

		private void ErrorOutput(string key, string message)
		{
			Debug.Log("UnityJulius Error : " + key + " : " + message);
		}

		// Recognize中のマイク音量
		private bool isStop;
		/// <summary>
		/// Mean absolute amplitude of the last captured block; StartJulius resets it to 0, and it
		/// keeps its last value after recognition ends.
		/// </summary>
		private float isVolume;
		private void AdinCaptured(short[] inAdinCaptured)
		{
			// Every captured block is copied into the result before the volume is computed.
			instance.GetResult().AddSamples(new List<short>(inAdinCaptured));
			float volume = 0f;
			for (int i = 0; i < inAdinCaptured.Length; i++)
			{
				// -32768 is counted as -32767, so each sample adds at most 32767 to the sum.
				int value = (inAdinCaptured[i] == short.MinValue) ? (inAdinCaptured[i] + 1) : inAdinCaptured[i];
				volume += Mathf.Abs(value);
			}
			// For samples [100, -300] the sum 400 over 2 samples gives 200; an empty block gives
			// NaN.
			isVolume = volume / inAdinCaptured.Length;
		}

		private bool AudioStandby(int sfreq)
		{
			// These four callbacks pass the engine's audio control requests straight to the native
			// input functions and return their results.
			return julius_adin_standby(sfreq);
		}

		private bool AudioBegin()
		{
			return julius_adin_begin();
		}

		private bool AudioEnd()
		{
			return julius_adin_end();
		}

		private bool AudioTerminate()
		{
			return julius_adin_terminate();
		}

		private int AudioRead(short[] buffer, int sampnum)
		{
			// Allocates two bytes per requested sample to match short samples, copies back only
			// the count the native read returned, frees the buffer, and returns that count to the
			// engine.
			IntPtr unmanagedPointer = Marshal.AllocHGlobal(2 * sampnum);
			int value = julius_adin_read(unmanagedPointer, sampnum);
			Marshal.Copy(unmanagedPointer, buffer, 0, value);
			Marshal.FreeHGlobal(unmanagedPointer);
			return value;
		}

		/// <summary>
		/// 認識中の現在のマイク音量を返却します。認識中以外は0です
		/// </summary>
		public float GetVolume()
		{
			// Reads the value written by the capture callback; it is not reset when recognition
			// stops.
			return isVolume;
		}

		private void ResultListPass1(string[] strResult, string[] phonomeResult, float[] confidenceResult)
		{
			// First-pass results are only stored while recognizing or stopping; results arriving
			// in other states are dropped.
			if (isStatus == Status.Recognition || isStatus == Status.ToEnd)
			{
				instance.GetResult().AddPass1(strResult, phonomeResult, confidenceResult);
			}
		}

		private static void ResultListPass2(string[] strResult, string[] phonomeResult, float[] confidenceResult)
		{
			// Static, so it reaches the result through the static instance; it uses the same
			// status filter as pass 1.
			if (isStatus == Status.Recognition || isStatus == Status.ToEnd)
			{
				instance.GetResult().AddPass2(strResult, phonomeResult, confidenceResult);
			}
		}

		private static T[] GetNativeArray<T>(IntPtr array, int length)
		{
			// Reads length values of T laid out back to back in unmanaged memory, stepping by
			// Marshal.SizeOf(T); for float with length 3 it reads offsets 0, 4 and 8.
			T[] array2 = new T[length];

			int sizeOf = Marshal.SizeOf(typeof(T));
			// The pointer arithmetic uses 32-bit values in a 32-bit process and 64-bit values
			// otherwise.
			if (IntPtr.Size == 4)
			{
				for (int i = 0; i < array2.Length; i = i + 1)
				{
					array2[i] = (T)Marshal.PtrToStructure(array, typeof(T));
					array = new IntPtr(array.ToInt32() + sizeOf);
				}
			}
			else
			{
				for (int j = 0; j < array2.Length; j = j + 1)
				{
					array2[j] = (T)Marshal.PtrToStructure(array, typeof(T));
					array = new IntPtr(array.ToInt64() + (long)sizeOf);
				}
			}
			return (array2);
		}

	}
}
