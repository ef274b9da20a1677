/*
 * Wraps an Android text-to-speech plugin behind static methods, and almost every entry point is
 * gated on the voice-text purchase flag in PlayData. StartVoiceText runs its work once and caches
 * the outcome in two static flags; CreateVoiceFile refuses to synthesize unless that cached status
 * is true. Synthesized WAVs go under the temporary cache's VoiceTemp folder and are recorded in
 * the shared VoiceFileList. The PlayVoice coroutines, GetPlayTime and GetVoiceFilePath all read
 * from that list. EndVoiceText and EndVoiceTextFile delete the folder and clear the list, and
 * asset-bundle playback replaces the list with a single length-only entry. On platforms other than
 * Android the plugin is not called, and fixed result codes are used in its place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System;
using Project.Common;

public static class VoiceText
{
    /// <summary>
    /// Java class name given to every AndroidJavaObject here; each plugin call is a static call on
    /// this class.
    /// </summary>
    private const string PACKAGE_NAME = "jp.co.brinenex.ict.app.omotenashi.voicetextplugin.VoiceText";
    public enum Actor {
        PAUL,
        JURIE,
    }
    public enum CharacterNames
	{
		Lindsey,
		Ralph,
		Emmy,
		Alicia,
		Daniel,
		Ted,
	}
    /// <summary>
    /// Indexed by the load code minus 101 for the first voice or minus 201 for the second, so code
    /// 103 selects the third entry; the last entry is also shown for any negative code.
    /// </summary>
    private static string[] LOADTTS_ERR_MESSAGE = {
        "Multiple DBを使う際に異なったdb_pathで同一話者のDB Loadを行いました。",
        "チャンネルメモリの確保に失敗しました。",
        "形態素分析に関連したDB Loadに失敗しました。",
        "区切り読み(Break Index)に関連したDB Loadに失敗しました。",
        "テキスト前処理に関連したDB Loadに失敗しました。",
        "音響学的モデルに関連したDB Loadに失敗しました。",
        "単位選定に関連したDB Loadに失敗しました。",
        "韻律モデルに関連したDB Loadに失敗しました。",
        "音声DB Loadに失敗しました。",
        "ピッチ位置情報に関連したDB Loadに失敗しました。",
        "その他の理由",
        "ライセンスの認証に失敗しました。"
    };
    /// <summary>
    /// Indexed by -code - 1 for the negative codes CreateVoiceFile receives: -1 selects the first
    /// entry, and -5 selects the fifth (DB not loaded).
    /// </summary>
    private static string[] TEXTTOFILE_ERR_MESSAGE = {
        "サポートしていない音声の形式を用いました。",
        "チャンネルメモリの確保に失敗しました。",
        "テキスト文字列がNULLです。",
        "テキスト文字列の長さが0です。",
        "該当話者の合成DBがLoadされていません。",
        "音声ファイルの生成に失敗しました。",
    };
    /// <summary>
    /// These fragments start with a slash because they are concatenated straight onto a directory
    /// path, e.g. temporaryCachePath + VOICE_DB_PATH + VOICE_DB_PATH_ANDROID_PAUL.
    /// </summary>
    public const string VOICE_DB_PATH = "/VoiceDB";
    public const string VOICE_TEMP_PATH = "/VoiceTemp";
    public const string VOICE_DB_PATH_ANDROID_PAUL = "/Paul";
    public const string VOICE_DB_PATH_ANDROID_JURIIE = "/Jurie";
    public const string DB_FILENAME = "/tts_single_db.vtdb2";
    public const string PAUL_DB = "/tts_single_db_paul.vtdb";
    public const string JURIE_DB = "/tts_single_db_julie.vtdb";
    public const string DICTIONARY_NAME = "/userdict_eng.csv";
    public const string VOICE_FILE = "/play.wav";
    /// <summary>
    /// CreateVoiceFile appends this pause markup to the end of every text it sends to the plugin.
    /// </summary>
    public const string VTML_TAG = "<vtml_pause time=\"100\"/>";

    private static string errorMessage = "";
    /// <summary>
    /// The setter logs every assignment, so failures reach the Unity log even when no caller reads
    /// the property.
    /// </summary>
    public static string ErrorMessage {
        get {
            return errorMessage;
        }
        set {
            errorMessage = value;
            Debug.Log(value);
        }
    }

    /// <summary>
    /// Shared by synthesis and playback; GetVoiceFilePath and GetPlayTime treat the last entry as
    /// the current file.
    /// </summary>
    public static List<VoiceFile> VoiceFileList = new List<VoiceFile>();

    /// <summary>
    /// Set once StartVoiceText gets past the purchase check, so later calls return the cached
    /// status instead of loading again.
    /// </summary>
    public static bool VoiccTextInitStartText = false;
    /// <summary>
    /// Result of that first initialization; while it is false, CreateVoiceFile returns false
    /// without calling the plugin.
    /// </summary>
    public static bool VoiccTextInitStartTextStatus = false;

    /// <summary>
    /// ボイステキストのリソースの初期化（課金状態以外ではなにもしない）
    /// </summary>
    /// <returns>正常に初期化できた場合:true、課金していない、または異常があった場合:false</returns>
    public static bool StartVoiceText()
    {
        bool ret;

        ret = PlayData.Instance.isVoiceText;
        if( ! ret ) {
            //課金していない
            return ret;
        }
        // Returns the cached result, including a cached failure, so a failed load is not retried
        // here.
        if ( VoiccTextInitStartText ) {
            return VoiccTextInitStartTextStatus;
        }
        if( PlayData.IsChromeBook() ) {
            ret = true;
        }
        VoiceFileList.Clear(); //リストをクリア
        //Voice dbファイルをダウンロード
        if( DownloadVoiceDB() == false ) {
            //ダウンロード失敗
            ErrorMessage = "音声DBのダウンロードに失敗しました。";
            
            // The popup's close callback sends the app back to the Boot scene, but ret is still
            // cached as false below.
            PopupManager.ShowErrorPopup("音声データのロードに失敗しました。", () => {
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
            });

            ret = false;
        } else {
            //Voice db ファイルが存在した場合か、ダウンロード成功した場合
            if( LoadVoiceDB() == false ) {
                // LoadVoiceDB has already shown its own popup in this case; only the error text is
                // set here.
                ErrorMessage = "音声DBのロードに失敗しました。";
                ret = false; //ロード失敗
            }
        }

        // Both flags are written on success and on failure alike.
        VoiccTextInitStartText = true;
        VoiccTextInitStartTextStatus = ret;

        return ret;
    }

    /// <summary>
    /// Vofceテキストで使用するファイルをサーバーからダウンロードするかを判断するメソッド（NWとシステム情報必要）
    /// </summary>
    /// <returns>ダウンロード可能な環境:true、不可な環境:false</returns>
    private static bool DownloadVoiceDB() {
        // Nothing is downloaded; the result depends only on the platform: true on Chromebook,
        // Android and iPhone, false everywhere else.
        bool ret = true;

        //Chromebookだったら落とさなくてよい
        if( PlayData.IsChromeBook() ) {
            return ret;
        }

        switch( Application.platform ) {
            //ネイティブApp
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                ret = true;
                break;
            default:
                ret = false;
                break;
        }

        return ret;
    }

    /// <summary>
    /// 環境に応じたVoice DBファイルのロードを行うメソッド
    /// </summary>
    /// <returns>ロード成功:true、失敗:false</returns>
    public static bool LoadVoiceDB() {
        // On Chromebook this returns false before any plugin call.
        bool ret = false;
        int resultLoadTts = -1;
        //Chromebookだったら落とさなくてよい
        if( PlayData.IsChromeBook() ) {
            return ret;
        }

        switch( Application.platform ) {
            // On iPhone resultLoadTts stays -1 and falls into the negative-code branch below.
            case RuntimePlatform.IPhonePlayer:
                break;
            case RuntimePlatform.Android:
                using( AndroidJavaObject plugin = new AndroidJavaObject(PACKAGE_NAME) ) {
                    // The plugin receives the DB root folder and the two per-voice folders under
                    // temporaryCachePath. The branches below read 0 as success, a negative value
                    // as a license failure, values below 200 as first-voice errors and the rest as
                    // second-voice errors.
                    resultLoadTts = plugin.CallStatic<int>( "StartVoiceText"
                                                            , Application.temporaryCachePath + VOICE_DB_PATH,
                                                            Application.temporaryCachePath + VOICE_DB_PATH + VOICE_DB_PATH_ANDROID_PAUL,
                                                            Application.temporaryCachePath + VOICE_DB_PATH + VOICE_DB_PATH_ANDROID_JURIIE );
                }
                break;
            default:
                // Other platforms skip the plugin and count as a successful load.
                resultLoadTts = 0;
                break;
        }

        if( resultLoadTts == 0 ) {
            Debug.Log( "音声DBのロードに成功" );
            ret = true;
        } else if ( resultLoadTts < 0 ) {
            // ret stays false and ErrorMessage is left unchanged; only the license message is
            // shown.
            PopupManager.ShowErrorPopup( LOADTTS_ERR_MESSAGE[ 11 ], () => {
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
            });

        }else if( resultLoadTts < 200 ) {
            // Example: code 105 gives index 4, the text-preprocessing DB message.
            ErrorMessage = LOADTTS_ERR_MESSAGE[ resultLoadTts - 101 ];
            PopupManager.ShowErrorPopup("男性用音声のロードに失敗しました。", () => {
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
            });
        } else {
            // Example: code 212 gives index 11, the license message.
            ErrorMessage = LOADTTS_ERR_MESSAGE[ resultLoadTts - 201 ];
            PopupManager.ShowErrorPopup("女性用音声のロードに失敗しました。", () => {
                SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
            });
        }

        return ret;
    }


    /// <summary>
    /// Shuts down the plugin on Android, then deletes every synthesized file and empties the list.
    /// </summary>
    public static void EndVoiceText() {
        if( PlayData.Instance.isVoiceText == false ) {
            return; //課金していない場合、なにもしない
        }

        //Chromebookだったら落とさなくてよい
        if( PlayData.IsChromeBook() ) {
            return;
        }

        switch( Application.platform ) {
            case RuntimePlatform.Android:
                using( AndroidJavaObject plugin = new AndroidJavaObject(PACKAGE_NAME) ) {
                    plugin.CallStatic("EndVoiceText");
                }
                break;
            default:
                break;
        }

        // Files are deleted first because Directory.Delete without the recursive flag needs an
        // empty directory.
        if( Directory.Exists( Application.temporaryCachePath + VOICE_TEMP_PATH ) ) {
            foreach( string f in Directory.GetFiles( Application.temporaryCachePath + VOICE_TEMP_PATH ) ) {
                File.Delete( f );
            }
            Directory.Delete( Application.temporaryCachePath + VOICE_TEMP_PATH );
        }

        VoiceFileList.Clear(); //リストをクリア
    }

    /// <summary>
    /// Same file cleanup as EndVoiceText, but without the plugin's EndVoiceText call.
    /// </summary>
    public static void EndVoiceTextFile() {
        if( PlayData.Instance.isVoiceText == false ) {
            return; //課金していない場合、なにもしない
        }

        //Chromebookだったら落とさなくてよい
        if( PlayData.IsChromeBook() ) {
            return;
        }

        if( Directory.Exists( Application.temporaryCachePath + VOICE_TEMP_PATH ) ) {
            foreach( string f in Directory.GetFiles( Application.temporaryCachePath + VOICE_TEMP_PATH ) ) {
                File.Delete( f );
            }
            Directory.Delete( Application.temporaryCachePath + VOICE_TEMP_PATH );
        }

        VoiceFileList.Clear(); //リストをクリア
    }

    public static void FileInit() {
    }
    


    /// <summary>
    /// AssetBundleの音声ファイルを再生
    /// </summary>
    /// <param name="scenarioName">シナリオ名</param>
    /// <param name="fileName">音声ファイル名</param>
    /// <param name="type">シナリオの種類</param>
    /// <param name="audioSource">再生に使うAudioSource</param>
    /// <returns>再生した場合:true、しなかった場合:false</returns>
	public static bool PlayVoiceFromAssetBundle( string scenarioName, string fileName, DataManager.ScenarioType type, AudioSource audioSource = null ) {
		bool ret = false;

		//タップずれ対策（IsPlayで生成の時点でそもそも無理いみはあるが）
		if( audioSource != null ) {
			// A source that is still playing makes this return false without playing, so repeated
			// taps do not stack clips.
			if( audioSource.isPlaying == true ) {
				return ret;
			}
		}

		Debug.Log( "AssetBundleから音声再生：" + fileName );

		// A missing clip only logs a message; the list and the audio source are left as they were.
		AudioClip clip = DataManager.Instance.GetScenarioAudioClip( scenarioName, fileName, type );
		if( clip != null ) {
			if( audioSource != null ) {
				audioSource.volume = PlayData.Instance.VolumeVoice;
				audioSource.PlayOneShot( clip, 1f );
			}
			// ret becomes true whenever the clip exists, even if audioSource is null and nothing
			// plays.
			ret = true;

            //ファイル名一個にはなってしまう
            VoiceFileList.Clear();
            // The entry has no filePath, so GetVoiceFilePath then returns null while GetPlayTime
            // returns the clip length.
            VoiceFile file = new VoiceFile();
            file.playTime = clip.length;
            VoiceFileList.Add( file );
		} else {
			Debug.Log( fileName + "がない" );
		}


		return ret;
	}

    /// <summary>
    /// 音声合成台本からの音声再生
    /// </summary>
    /// <param name="charName">ボイスのキャラ名</param>
    /// <param name="text">音声合成台本</param>
    /// <param name="audioSource">再生に使うAudioSource</param>
    /// <param name="successCallback">成功時のコールバック関数</param>
    /// <param name="failureCallback">失敗時のコールバック関数</param>
    /// <returns>コルーチン</returns>
    public static IEnumerator PlayVoice(string charName, string text, AudioSource audioSource = null
                                        , System.Action successCallback = null, System.Action failureCallback = null) {
        bool ret = PlayData.Instance.isVoiceText;

        if (!ret)
        {
            if (failureCallback != null)
                failureCallback();
            yield break;
        }

        //タップずれ対策（IsPlayで生成の時点でそもそも無理いみはあるが）
	    if ( audioSource != null )
	    {
	        if ( audioSource.isPlaying )
	        {
	            // ret is already true at this point, so a busy source reports success without
	            // playing anything new.
	            if (ret)
	            {
	                if (successCallback != null)
	                    successCallback();
	            }
	            else
	            {
	                if (failureCallback != null)
	                    failureCallback();
	            }
	            yield break;
	        }
	    }

        // Clearing first puts the file CreateVoiceFile adds at index 0, which is the Count - 1
        // passed below.
        VoiceFileList.Clear(); //リストをクリア

        // The fixed name "play" makes every call reuse the same path, VoiceTemp/play.wav.
        ret = CreateVoiceFile( charName, text, "play");
        if ( ret )
        {
            //変換した文を読み上げ
            Debug.Log("発音する文章：" + charName + " の声で " + text);
            // Unity runs the nested coroutine to completion before this one resumes; the inner
            // PlayVoice fires the callbacks.
            yield return PlayVoice(VoiceFileList.Count - 1, audioSource, successCallback, failureCallback);
        }
	    else
	    {
            if (failureCallback != null)
                failureCallback();
            yield break;
        }
	}

	/// <summary>
	/// 生成済み音声ファイルの再生
	/// </summary>
	/// <param name="idx">音声ファイルリストのインデックス</param>
	/// <param name="audioSource">再生に使うAudioSource</param>
	/// <param name="successCallback">成功時のコールバック関数</param>
	/// <param name="failureCallback">失敗時のコールバック関数</param>
	/// <returns>コルーチン</returns>
	public static IEnumerator PlayVoice( int idx, AudioSource audioSource = null
											, System.Action successCallback = null, System.Action failureCallback = null)
	{
		bool ret = PlayData.Instance.isVoiceText;
		if (!ret)
		{
			if (failureCallback != null)
				failureCallback();
			yield break;
		}

		// From here on, ret tracks whether the clip loaded, and that decides which callback runs
		// at the end.
		ret = false;

		// Rejects negative indexes and indexes past the end before the list is touched.
		if( idx < 0 || VoiceFileList.Count <= idx )
		{
			ErrorMessage = "音声ファイルリストのインデックス不正";
			if (failureCallback != null)
			    failureCallback();
			yield break;
		}

		// The path is checked before the request, because platforms that skip the plugin record
		// entries with no file behind them.
		if (!System.IO.File.Exists(VoiceFileList[idx].filePath))
		{
			ErrorMessage = "音声ファイルがない (" + VoiceFileList[idx].filePath + ")";
			if (failureCallback != null)
			    failureCallback();
			yield break;
		}
		using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + VoiceFileList[idx].filePath, AudioType.WAV))
		{
            www.SendWebRequest();
            // Polled once per frame; isDone becomes true on failure as well as on success.
            while( ! www.isDone )
            {
                yield return null;
            }

            // A null error means the download handler holds a decoded clip.
            if( www.error == null ) {
                AudioClip myClip;
                myClip = DownloadHandlerAudioClip.GetContent(www);
                if (audioSource != null)
                {
                    audioSource.volume = PlayData.Instance.VolumeVoice;
                    Debug.Log("再生開始");
                    audioSource.PlayOneShot(myClip, 1f);
                }
                else
                {
                    Debug.Log("AudioSourceがNullなので再生できない");
                }

                // Stores the decoded length in the entry, since CreateVoiceFile leaves playTime at
                // 0.
                VoiceFileList[idx].playTime = myClip.length;
                Debug.Log("再生時間：" + myClip.length.ToString());

                ret = true;
            }
            else
            {
                ErrorMessage = "音声合成ファイルの取得に失敗しました。";
            }
		}

	    if (ret)
	    {
	        if (successCallback != null)
	            successCallback();
	    }
	    else
	    {
	        if (failureCallback != null)
	            failureCallback();
	    }

	}

    public static string GetVoiceFilePath() {
        // Returns an empty string when the list is empty; otherwise it returns the newest entry's
        // path.
        string ret = "";

        if( VoiceFileList.Count > 0 ) {
            ret = VoiceFileList[ VoiceFileList.Count - 1 ].filePath;
        }

        return ret;
    }

    public static float GetPlayTime() {
        // Returns 0 when nothing has been recorded yet.
        float ret = 0;

        if( VoiceFileList.Count > 0 ) {
            ret = VoiceFileList[ VoiceFileList.Count - 1 ].playTime;
        }

        return ret;
    }

    public static float GetPlayTime( int idx) {
        // Returns 0 for any index at or past the end of the list.
        if( VoiceFileList.Count <= idx ) {
            return 0;
        }
        return VoiceFileList[idx].playTime;
    }

    
    /// <summary>
    /// 課金が済んでいた場合台本を元に音声ファイルを生成するメソッド
    /// セーブの処理全般、ファイルの自動解放はしない
    /// </summary>
    /// <param name="charName">設定するボイスの「名前」</param>
    /// <param name="text">管拾うボイステキスト合成台本</param>
    /// <param name="fileName">予約するファイルの名前</param>
    /// <returns>ボイステキスト課金していなかった場合:false、生成した場合:true</returns>
    public static bool CreateVoiceFile( string charName, string text, string fileName = "play") {
	    bool ret = false;
        VoiceInfo newVoice ;

        if( PlayData.Instance.isVoiceText == false ) {
            Debug.Log( "課金していない" );
            return ret;//課金していない場合、なにもしない
        }

        // When initialization has not succeeded, this returns false without setting ErrorMessage.
        if ( VoiccTextInitStartTextStatus )
        {
            // Each fileName maps to a single path, so repeated calls reuse that file while each
            // one adds a new list entry.
            string filePath = Application.temporaryCachePath + "/VoiceTemp/" + fileName + ".wav";

            // The character's parameter JSON; a null asset takes the else branch at the end of the
            // method.
            TextAsset item = DataManager.Instance.GetVoiceActorText( charName );

            // Recreated on demand because EndVoiceText and EndVoiceTextFile delete the folder.
            if (!System.IO.Directory.Exists(Application.temporaryCachePath + VOICE_TEMP_PATH))
                System.IO.Directory.CreateDirectory(Application.temporaryCachePath + VOICE_TEMP_PATH);

            text += VTML_TAG;

            int result = 0;
            if ( item )
            {
                //JSONをObjectに変換
                newVoice = JsonUtility.FromJson<VoiceInfo>(item.text);
                switch( Application.platform ) {
                    case RuntimePlatform.IPhonePlayer:
                        break;
                    case RuntimePlatform.Android:
                        using( AndroidJavaObject plugin = new AndroidJavaObject( PACKAGE_NAME ) ) {
                            // The plugin returns 1 on success and a negative code on failure.
                            result = plugin.CallStatic<int>( "CreateVoiceFile", filePath, text, newVoice.voiceActor, newVoice.pitch, newVoice.speed, newVoice.volume, newVoice.pause);
                        }
                        break;
                     default:
                        // Platforms other than Android and iPhone report success without writing a
                        // file, so PlayVoice(int) later finds no file and calls failureCallback.
                        result = 1;
                        break;
                }

                if ( result == 1)
                {

                    VoiceFile file = new VoiceFile();
                    file.filePath = filePath;
                    file.createTime = System.DateTime.Now;
                    // createTime is set here, but playTime stays 0 until PlayVoice(int) loads the
                    // clip.
                    VoiceFileList.Add(file);

                    ret = true;
                } else {
                    // Example: result -4 gives index 3, the zero-length text message.
                    ErrorMessage = TEXTTOFILE_ERR_MESSAGE[result * -1 - 1];
                    ret = false;
                }
            }
            else
            {
                ErrorMessage = "キャラのパラメータデータがない:" + charName;
                ret = false;
            }
        }

	    return ret;
	}


    /// <summary>
    /// Synthesizes and plays through the plugin directly, bypassing the purchase check and
    /// VoiceFileList. It returns false on iPhone and true on platforms other than Android and
    /// iPhone.
    /// </summary>
    public static bool DebugPlayVoice( string text, int actor, int pitch = -1, int speed = -1, int volume = -1, int pause = -1 )    {
        bool ret = false;

        switch( Application.platform ) {
            case RuntimePlatform.IPhonePlayer:
                break;
            case RuntimePlatform.Android:
                using( AndroidJavaObject plugin = new AndroidJavaObject( PACKAGE_NAME ) ) {
                    ret = plugin.CallStatic<bool>( "DebugPlayVoice", text, actor, pitch, speed, volume, pause);
                }
                break;
            default:
                ret = true;
                break;
        }

        return ret;
    }

    /// <summary>
    /// Asks the plugin whether it is playing; returns false on any platform other than Android.
    /// </summary>
    public static bool DebugIsPlayVoice()    {
        bool ret = false;

        switch( Application.platform ) {
            case RuntimePlatform.Android:
                using( AndroidJavaObject plugin = new AndroidJavaObject( PACKAGE_NAME ) ) {
                    ret = plugin.CallStatic<bool>( "IsPlayVoice");
                }
                break;
            default:
                break;
        }

        return ret;
    }

    /// <summary>
    /// Returns 0 on iPhone and 9999 on platforms other than Android and iPhone.
    /// </summary>
    public static int DebugGetPlayTime() {
        int ret = 0;

        switch( Application.platform ) {
            case RuntimePlatform.IPhonePlayer:
                break;
            case RuntimePlatform.Android:
                using( AndroidJavaObject plugin = new AndroidJavaObject( PACKAGE_NAME ) ) {
                    ret = plugin.CallStatic<int>( "GetPlayTime");
                }
                break;
            default:
                ret = 9999;
                break;
        }

        return ret;
    }

    /// <summary>
    /// Calls the plugin's StopVoice on Android only; it does nothing elsewhere.
    /// </summary>
    public static void DebugStopVoice()    {
        switch( Application.platform ) {
            case RuntimePlatform.Android:
                using( AndroidJavaObject plugin = new AndroidJavaObject( PACKAGE_NAME ) ) {
                    plugin.CallStatic("StopVoice");
                }
                break;
            default:
                break;
        }
    }
    

}
