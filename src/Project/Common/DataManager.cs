using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using Live2D.Cubism.Core;
using UnityEngine.U2D;
using System.IO;

namespace Project.Common
{
    /// <summary>
    /// Being a MonoBehaviour lets the two deferred unload methods run through StartCoroutine;
    /// access goes through the static Instance property, which creates the component on demand.
    /// </summary>
    public class DataManager : MonoBehaviour
    {
        /// <summary>
        /// Member names are part of resource paths: GetContractCancel appends the enum name to
        /// CONTRACT_CANCEL_PATH, so General_Premium_iOS loads
        /// ContractCancel/ContractCancel_General_Premium_iOS from Resources, and renaming a member
        /// changes which file is loaded.
        /// </summary>
        public enum ContractType
        {
            General = 0,
            General_Premium_Android,
            General_Premium_Cancelled_Android,
            General_Premium_iOS,
            General_Premium_Cancelled_iOS,
            Organization_Personal,
            General_Premium_Confirm,
            Null_Account,
        }

        /// <summary>
        /// GetSubscriptionCancel appends the member name to PURCHASE_CHECK_DIALOG_ROOT_PATH, so
        /// RestoreText loads PurchaseCheck/RestoreText; names here have to match the Resources file
        /// names exactly.
        /// </summary>
        public enum PurchaseCheckType
        {
            ContractDialogText = 0,
            NoContractDialogText,
            OrganizationText,
            PeriodText,
            PurchaseCancel,      // 定期購入処理中キャンセル
            RestoreText,
            NotExpireText,       // 有効期限中の購入失敗時
            AccountErrorDialog,
            FailedRestore,       // リストア失敗
            SucsessRestore,      // リストア成功
        }

        /// <summary>
        /// GetIapDialogText appends the member name to IAP_DIALOG_TEXT_ROOT_PATH, e.g. IapIosNote
        /// loads IapTexts/IapIosNote from Resources.
        /// </summary>
        public enum IapDialogTextType
        {
            IapAndroidNote,
            IapIosNote,
            FixedAreaText,
        }

        /// <summary>
        /// Resources paths are built by plain concatenation with an enum member's name, so this
        /// prefix carries the folder, its slash and the shared file-name stem ending in an
        /// underscore.
        /// </summary>
        private const string CONTRACT_CANCEL_PATH = "ContractCancel/ContractCancel_";
        private const string CHORME_TITLE_DIALOG_TEXT = "ChromeTitleDialogText";
        private const string WINDOWS_TITLE_DIALOG_TEXT = "WindowsTitleDialogText";
        private const string PURCHASE_CHECK_DIALOG_ROOT_PATH = "PurchaseCheck/";
        private const string IAP_DIALOG_TEXT_ROOT_PATH = "IapTexts/";
        private const string PURCHASE_FAILURE_DIALOG_ROOT_PATH = "PurchaseFailureText/";

        /// <summary>
        /// 音声ファイルの選択
        /// </summary>
        private string[] VOICE_TYPE_CHAR = new string[] { "w", "m", "c" };

        /// <summary>
        /// Lazy singleton lookup in three steps: the cached static field, then a scene search with
        /// FindObjectOfType, then a new GameObject named DataManager carrying this component and a
        /// DebugViewLog. The result is cached, so later calls skip the search until the object is
        /// destroyed, at which point Unity's overloaded null comparison reports the field as null
        /// again and the lookup repeats.
        /// </summary>
        public static DataManager Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = (DataManager)FindObjectOfType (typeof(DataManager));

                    if(instance == null)
                    {
                        var gameObject_ = new GameObject ("DataManager");
                        // Only the object created here is marked DontDestroyOnLoad; an instance
                        // found in the scene by the search above keeps whatever lifetime its scene
                        // gives it.
                        DontDestroyOnLoad(gameObject_);
                        instance = gameObject_.AddComponent<DataManager> ();
                        gameObject_.AddComponent<DebugViewLog>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Backing field for Instance; static, so every caller shares the one component found or
        /// created.
        /// </summary>
        private static DataManager instance;

        //
        //get to resource path
        //

        public GameObject GetLeterBox()
        {
            // Resources.Load returns the prefab asset itself, not an instance, and null when
            // nothing exists at that path; this method does not instantiate it. The three
            // LetterBoxSolvitra variants below follow the same pattern with different prefab
            // names.
            return Resources.Load<GameObject>("Prefabs/000_Common/UI/LetterBox");
        }

        public GameObject GetLeterBoxSolvitra()
        {
            return Resources.Load<GameObject>("Prefabs/000_Common/UI/LetterBoxSolvitra");
        }

        public GameObject GetLeterBoxSolvitraContentsModal()
        {
            return Resources.Load<GameObject>("Prefabs/000_Common/UI/LetterBoxSolvitraContentsModal");
        }

        public GameObject GetLeterBoxSolvitraVersatility()
        {
            return Resources.Load<GameObject>("Prefabs/000_Common/UI/LetterBoxSolvitraVersatility");
        }

        //
        //get to Akitive Bundle In TextAsset
        //            

        public TextAsset GetVoiceRate()
        {
            // Text assets for voice synthesis settings come from the shared commontext_project
            // bundle through GetCommonTextAsset, which returns null if that bundle or the named
            // asset is absent.
            return GetCommonTextAsset("azuretts_rate");
        }

        public TextAsset GetVoiceActorParam()
        {
            return GetCommonTextAsset("voiceparams_azure");
        }

        // AZUREのAES共通キー
        public TextAsset GetAzureTTSAESKey()
        {
            // Returns the stored TextAsset as is; nothing here decrypts or parses it.
            return GetCommonTextAsset("azuretts_key_aes");
        }

        public TextAsset GetVoiceActorText(string name)
        {
            // The vdt_0 bundle is fetched on every call and not released here;
            // UnloadVoiceTextAssetBundle or UnloadVoiceTextAssetBundleText releases it. With no
            // bundle the result is null.
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("vdt_0");
            TextAsset text = null;

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>(name);
            }
            return text;
        }

        public TextAsset GetWhisperNormalization()
        {
            TextAsset text = null;
            // Reads from the scenario bundle field, so it finds something only after
            // GetScenarioText has loaded a scenario bundle and before UnloadScenarioAssetBundle
            // clears it.
            if (m_scenarioAssetBundle != null)
            {
                text = (TextAsset)m_scenarioAssetBundle.LoadAsset("normalization");
            }
            return text;
        }

        public TextAsset GetWhisperCustomDict()
        {
            TextAsset text = null;
            // Picks the first held bundle in the order scenario, SayIt, speaking training and
            // looks for custom_dict only there; if the scenario bundle is held but lacks the
            // asset, the result is null even when the SayIt bundle has one.
            if (m_scenarioAssetBundle != null)
            {
                text = (TextAsset)m_scenarioAssetBundle.LoadAsset("custom_dict");
            }
            else if (m_sayItAssetBundle != null)
            {
                text = (TextAsset)m_sayItAssetBundle.LoadAsset("custom_dict");
            }
            else if (m_speachAssetBundle != null)
            {
                text = (TextAsset)m_speachAssetBundle.LoadAsset("custom_dict");
            }
            return text;
        }

        public TextAsset GetWhisperJudgementParam()
        {
            return GetCommonTextAsset("similarity_judgement_params");
        }

        public byte[] GetVoiceTextData(Gender inGender)
        {
            // Gender.Man selects tts_single_db_paul and any other value selects
            // tts_single_db_julie, both from the vdd_0 bundle; the per-gender methods below read
            // from separate bundles instead.
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("vdd_0");
            TextAsset textAss;
            byte[] data = null;

            if (assetBundle != null)
            {
                if (inGender == Gender.Man)
                {
                    textAss = assetBundle.LoadAsset<TextAsset>("tts_single_db_paul");
                }
                else
                {
                    textAss = assetBundle.LoadAsset<TextAsset>("tts_single_db_julie");
                }
                data = textAss.bytes;
            }
            return data;
        }

        public byte[] GetVoiceTextDataMan()
        {
            // Uses its own bundle, vdd_p_0, and returns null when either the bundle or the asset
            // is missing; UnloadVoiceTextAssetBundleMan releases it.
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("vdd_p_0");
            TextAsset textAss;
            byte[] data = null;

            if (assetBundle != null)
            {
                textAss = assetBundle.LoadAsset<TextAsset>("tts_single_db_paul");
                if (textAss != null)
                {
                    data = textAss.bytes;
                }
            }
            return data;
        }

        public byte[] GetVoiceTextDataWoman()
        {
            // Same as the method above with the vdd_j_0 bundle and the tts_single_db_julie asset;
            // UnloadVoiceTextAssetBundleWoman releases it.
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("vdd_j_0");
            TextAsset textAss;
            byte[] data = null;

            if (assetBundle != null)
            {
                textAss = assetBundle.LoadAsset<TextAsset>("tts_single_db_julie");
                if (textAss != null)
                {
                    data = textAss.bytes;
                }
            }
            return data;
        }

        public byte[] GetVoiceTextUser()
        {
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("vdt_0");
            byte[] data = null;

            if (assetBundle != null)
            {
                // Reads userdict_eng from the same vdt_0 bundle that GetVoiceActorText uses, so
                // unloading vdt_0 affects both.
                data = assetBundle.LoadAsset<TextAsset>("userdict_eng").bytes;
            }
            return data;
        }

        public void UnloadVoiceTextAssetBundle()
        {
            // Returns at once; the unload happens in the coroutine one frame later, and the
            // coroutine only runs while this component's GameObject stays active.
            StartCoroutine(CoUnloadVoiceTextAssetBundle());
        }

        private IEnumerator CoUnloadVoiceTextAssetBundle()
        {
            // Yielding null delays both unload calls to the next frame, so code that called this
            // method can still use assets from vdd_0 and vdt_0 for the rest of the current frame.
            yield return null;
            AssetBundleManager.Instance.UnloadAssetBundle("vdd_0", true);
            AssetBundleManager.Instance.UnloadAssetBundle("vdt_0", true);
        }

        /// <summary>
        /// Unlike UnloadVoiceTextAssetBundle, the three single-bundle unloads below run
        /// immediately, not through a coroutine.
        /// </summary>
        public void UnloadVoiceTextAssetBundleMan()
        {
            AssetBundleManager.Instance.UnloadAssetBundle("vdd_p_0", true);
        }
        public void UnloadVoiceTextAssetBundleWoman()
        {
            AssetBundleManager.Instance.UnloadAssetBundle("vdd_j_0", true);
        }
        public void UnloadVoiceTextAssetBundleText()
        {
            AssetBundleManager.Instance.UnloadAssetBundle("vdt_0", true);
        }

        /// <summary>
        /// Maps the scenario type to a bundle name prefix that GetScenarioText joins with the
        /// scenario id, e.g. Story with scenario s01 gives scs_s01. For organization accounts the
        /// type is ignored: teaching materials id 9 gives org_9_, and with that id 0, organization
        /// 12 and affiliation 3 give org_12_3_.
        /// </summary>
        private string GetScenarioNane(ScenarioType inType)
        {
            string path = "";
            switch (inType)
            {
                case ScenarioType.Quest:
                    {
                        path = "sc_";
                        break;
                    }
                case ScenarioType.Story:
                    {
                        path = "scs_";
                        break;
                    }
                case ScenarioType.Training:
                    {
                        path = "sct_";
                        break;
                    }
                case ScenarioType.SpeachTraining:
                    {
                        path = "spkngtr_";
                        break;
                    }
                case ScenarioType.RolePlay:
                    {
                        path = "srp_";
                        break;
                    }
                case ScenarioType.Special:
                    {
                        path = "scsp_";
                        break;
                    }
            }

            // The organization check runs after the switch so that it replaces the type prefix
            // completely; GetScenarioAssetPath repeats the same rule so that bundle name and
            // in-bundle paths stay in step.
            if (PlayData.Instance.isOrganization)
            {
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    path = "org_" + PlayData.Instance.isTeachingMaterialsID + "_";
                }
                else
                {
                    path = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_";
                }
            }
            return path;
        }

        /// <summary>
        /// Returns the in-bundle folder for a scenario type, which GetScenarioDfa, GetScenarioDict
        /// and GetScenarioDictKje extend with the scenario id, a name and the file name. The
        /// folders parallel the prefixes of GetScenarioNane, e.g. Quest pairs sc_ with Scenario/,
        /// and organization accounts use Organization/9/ or Organization/12/3/ for the id cases
        /// traced there; the two methods change together.
        /// </summary>
        private string GetScenarioAssetPath(ScenarioType inType)
        {
            string path = "";
            switch (inType)
            {
                case ScenarioType.Quest:
                    {
                        path = "Assets/Project/Data/AssetBundle/Scenario/";
                        break;
                    }
                case ScenarioType.Story:
                    {
                        path = "Assets/Project/Data/AssetBundle/ScenarioStory/";
                        break;
                    }
                case ScenarioType.Training:
                    {
                        path = "Assets/Project/Data/AssetBundle/ScenarioTraining/";
                        break;
                    }
                case ScenarioType.SpeachTraining:
                    {
                        path = "Assets/Project/Data/AssetBundle/SpkngTr/";
                        break;
                    }
                case ScenarioType.RolePlay:
                    {
                        path = "Assets/Project/Data/AssetBundle/RolePlay/";
                        break;
                    }
                case ScenarioType.Special:
                    {
                        path = "Assets/Project/Data/AssetBundle/ScenarioSpecial/";
                        break;
                    }
            }

            if (PlayData.Instance.isOrganization)
            {
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    path = "Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/";
                }
                else
                {
                    path = "Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/";
                }
            }

            Debug.Log("AssetPath: " + path);
            return path;
        }

        /// <summary>
        /// Replaces the held scenario bundle with the one for this scenario and returns its main
        /// text, an asset named exactly like the scenario id: for Quest and q1 the bundle is sc_q1
        /// and the asset q1. The bundle stays loaded afterwards, and the other scenario getters and
        /// GetWhisperNormalization read from it.
        /// </summary>
        public TextAsset GetScenarioText(string scenario, ScenarioType inType)
        {
            TextAsset text = null;

            // Runs before m_scenarioAssetName is overwritten below; otherwise the old name would
            // be lost and the old bundle could no longer be released through
            // UnloadScenarioAssetBundle.
            UnloadScenarioAssetBundle();

            m_scenarioAssetName = GetScenarioNane(inType) + scenario;

            // A missing bundle leaves the field null, so every scenario getter then returns null
            // until a later GetScenarioText succeeds.
            m_scenarioAssetBundle = AssetBundleManager.Instance.GetAssetBundle(m_scenarioAssetName);
            if (m_scenarioAssetBundle != null)
            {
                text = (TextAsset)m_scenarioAssetBundle.LoadAsset(scenario);
            }

            return text;
        }

        public TextAsset GetScenarioDfa(string scenario, string name, ScenarioType inType)
        {
            TextAsset text = null;
            if (m_scenarioAssetBundle != null)
            {
                // Builds a full asset path inside the held scenario bundle, e.g. Quest, scenario
                // q1 and name n1 give
                // Assets/Project/Data/AssetBundle/Scenario/q1/n1/mix_dict_dfa.txt. inType and the
                // PlayData organization fields must match the ones GetScenarioText used, or the
                // path points into another folder and the result is null.
                text = m_scenarioAssetBundle.LoadAsset<TextAsset>(GetScenarioAssetPath(inType) + scenario + "/" + name + "/mix_dict_dfa.txt");
            }

            return text;
        }

        public TextAsset GetScenarioDict(string scenario, string name, ScenarioType inType)
        {
            TextAsset text = null;
            if (m_scenarioAssetBundle != null)
            {
                // Same path rule as GetScenarioDfa with mix_dict_dict.txt as the file name.
                text = m_scenarioAssetBundle.LoadAsset<TextAsset>(GetScenarioAssetPath(inType) + scenario + "/" + name + "/mix_dict_dict.txt");
            }

            return text;
        }
        public TextAsset GetScenarioDictKje(string scenario, string name, ScenarioType inType)
        {
            TextAsset text = null;
            if (m_scenarioAssetBundle != null)
            {
                // Same path rule with mix_dict_dict_kje.txt as the file name.
                text = m_scenarioAssetBundle.LoadAsset<TextAsset>(GetScenarioAssetPath(inType) + scenario + "/" + name + "/mix_dict_dict_kje.txt");
            }

            return text;
        }

        public AudioClip GetScenarioAudioClip(string scenario, string name, ScenarioType inType)
        {
            try
            {
                Object audioObject = null;
                // An empty or null name returns null without touching the bundle. The asset is
                // looked up by bare name rather than by the folder path the dictionary getters
                // use.
                if ((m_scenarioAssetBundle != null) && !string.IsNullOrEmpty(name))
                {
                    audioObject = m_scenarioAssetBundle.LoadAsset(name);
                }
                // The cast throws InvalidCastException when the named asset exists but is not an
                // AudioClip; the catch turns that, and any exception from LoadAsset, into a logged
                // message and a null result.
                return (AudioClip)audioObject;
            }
            catch
            {
                Debug.Log("例外をcatch");
                return null;
            }
        }

        public Texture GetScenarioTextureImage(string scenario, string name, ScenarioType inType)
        {
            Object texture = null;
            if (m_scenarioAssetBundle != null)
            {
                // Looked up by bare asset name within the held scenario bundle; a missing bundle
                // or asset gives null.
                texture = m_scenarioAssetBundle.LoadAsset(name);
            }

            return (Texture)texture;
        }

        /// <summary>
        /// Releases the bundle by the name stored in GetScenarioText and clears the field, so a
        /// second call does nothing and scenario getters return null until the next
        /// GetScenarioText.
        /// </summary>
        public void UnloadScenarioAssetBundle()
        {
            if (m_scenarioAssetBundle != null)
            {
                AssetBundleManager.Instance.UnloadAssetBundle(m_scenarioAssetName, true);
                m_scenarioAssetBundle = null;
            }
        }

        /// <summary>
        /// Held between GetScenarioText and UnloadScenarioAssetBundle; also the first bundle
        /// GetWhisperCustomDict tries.
        /// </summary>
        private AssetBundle m_scenarioAssetBundle;

        /// <summary>
        /// Returns the persistentDataPath subfolder for the debug loaders. With no argument it uses
        /// PlayData's selected category; only Quest, Story and Special have folders, and any other
        /// category, or no selection at all, gives null, which string concatenation in the callers
        /// adds as nothing.
        /// </summary>
        public string GetCategoryPath(PlayData.Category? _category = null)
        {
            if (!_category.HasValue)
                _category = PlayData.Instance.SelectedCategory;  // デフォルトの値は呼び出し時に指定

            if (_category.HasValue)
            {
                switch (_category.Value)
                {
                    case PlayData.Category.Quest:
                        return "/Scenario/";
                    case PlayData.Category.Story:
                        return "/ScenarioStory/";
                    case PlayData.Category.Special:
                        return "/ScenarioSpecial/";
                }
            }

            return null;
        }

        public string GetScenarioTextDebug(string scenario)
        {
            // Reads a loose JSON file instead of a bundle, e.g. Quest and q1 give
            // {persistentDataPath}/Scenario/q1/q1.json; the category comes from PlayData, not from
            // a parameter.
            string path = Application.persistentDataPath + GetCategoryPath() + scenario + "/" + scenario + ".json";
            Debug.Log(path);
            return FileUtil.LoadText(path);
        }

        public string GetScenarioDfaDebug(string scenario, string name)
        {
            // Same folder as the JSON loader plus a name subfolder, e.g.
            // {persistentDataPath}/Scenario/q1/n1/mix_dict_dfa.txt, read through
            // FileUtil.LoadTextASCII; the two dictionary loaders below differ only in file name.
            string path = Application.persistentDataPath + GetCategoryPath() + scenario + "/" + name + "/mix_dict_dfa.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }

        public string GetScenarioDictDeubg(string scenario, string name)
        {
            string path = Application.persistentDataPath + GetCategoryPath() + scenario + "/" + name + "/mix_dict_dict.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }
        public string GetScenarioDictKjeDeubg(string scenario, string name)
        {
            string path = Application.persistentDataPath + GetCategoryPath() + scenario + "/" + name + "/mix_dict_dict_kje.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }


        /// <summary>
        /// Reads a PNG file whole and takes width and height from the IHDR chunk, which starts
        /// right after the 8-byte signature, so after the chunk's 4-byte length and 4-byte type the
        /// width sits at bytes 16 to 19 and the height at 20 to 23, both big-endian.
        /// </summary>
        public Texture GetScenarioTextureImageDebug(string scenario, string name, ScenarioType inType)
        {
            //Scenario以下にあるPNGファイルを取得する
            string path = Application.persistentDataPath + GetCategoryPath() + scenario + "/" + name + ".png";
            Debug.Log(path);

            //PNGファイルの画像を取得し、返却する
            BinaryReader bin = new BinaryReader(new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read));
            byte[] data = bin.ReadBytes((int)bin.BaseStream.Length);
            bin.Close();

            // Each loop folds four bytes most significant first: bytes 00 00 01 E0 give
            // ((0*256+0)*256+1)*256+224 = 480. A file shorter than 24 bytes throws
            // IndexOutOfRangeException.
            int pos = 16;
            int width = 0;
            for (int i = 0; i < 4; i++)
            {
                width = width * 256 + data[pos++];
            }
            int height = 0;
            for (int i = 0; i < 4; i++)
            {
                height = height * 256 + data[pos++];
            }

            // The size passed here is only a start; LoadImage replaces the texture's size and
            // contents with the decoded image.
            Texture2D texture = new Texture2D(width, height);
            texture.LoadImage(data);

            return texture;
        }

        /// <summary>
        /// SayIt debug files live at {persistentDataPath}/SayIt/{pack}/{dict}/, e.g. pack 5 and
        /// dictionary 2 give .../SayIt/5/2/sayit.csv; the DFA and dictionary loaders below use the
        /// same folder.
        /// </summary>
        public string GetSayItTextDebug(int inPackId, int inDictId)
        {
            return FileUtil.LoadText(Application.persistentDataPath + "/SayIt/" + inPackId + "/" + inDictId + "/sayit.csv");
        }

        public string GetSayItDfaDebug(int inPackId, int inDictId)
        {
            string path = Application.persistentDataPath + "/SayIt/" + inPackId + "/" + inDictId + "/mix_dict_dfa.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }

        public string GetSayItDictDeubg(int inPackId, int inDictId)
        {
            string path = Application.persistentDataPath + "/SayIt/" + inPackId + "/" + inDictId + "/mix_dict_dict.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }

        public string GetSayItDictKjeDeubg(int inPackId, int inDictId)
        {
            string path = Application.persistentDataPath + "/Scenario/" + inPackId + "/" + inDictId + "/mix_dict_dict_kje.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }

        /// <summary>
        /// Speaking-training debug files use one id level, e.g. id 4 gives
        /// {persistentDataPath}/SpkngTr/4/data.csv; the DFA and dictionary loaders right below use
        /// the same folder.
        /// </summary>
        public string GetSpkngTrTextDebug(int inId)
        {
            return FileUtil.LoadText(Application.persistentDataPath + "/SpkngTr/" + inId + "/data.csv");
        }

        public string GetSpkngTrDfaDebug(int inId)
        {
            string path = Application.persistentDataPath + "/SpkngTr/" + inId + "/mix_dict_dfa.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }

        public string GetSpkngTrDictDeubg(int inId)
        {
            string path = Application.persistentDataPath + "/SpkngTr/" + inId + "/mix_dict_dict.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }

        public string GetSpkngTrDictKjeDeubg(int inId)
        {
            string path = Application.persistentDataPath + "/SpkngTr/" + inId + "/" + inId + "/mix_dict_dict_kje.txt";
            Debug.Log(path);
            return FileUtil.LoadTextASCII(path);
        }

        /// <summary>
        /// Picks and fetches the SayIt bundle for a pack: sayit_5 for pack 5, or for organization
        /// accounts org_9_5 with teaching materials id 9, or org_12_3_5 with organization 12 and
        /// affiliation 3. It unloads nothing itself; UnloadSayItAssetBundle releases the bundle
        /// under the name stored here.
        /// </summary>
        public void LoadSayItAssetBundle(int inPackId)
        {
            m_sayItAssetName = "sayit_" + inPackId;
            if (PlayData.Instance.isOrganization)
            {
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    m_sayItAssetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + inPackId;
                }
                else
                {
                    m_sayItAssetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + inPackId;
                }
            }
            // All SayIt getters read this field and return null while it is null.
            m_sayItAssetBundle = AssetBundleManager.Instance.GetAssetBundle(m_sayItAssetName);
        }

        /// <summary>
        /// The in-bundle path mirrors the bundle choice: sayit.csv for pack 5 and dictionary 2 is
        /// Assets/Project/Data/AssetBundle/SayIt/5/2/sayit.csv, or lies under Organization/9/5/2/
        /// or Organization/12/3/5/2/ for the organization cases. PlayData must not change between
        /// LoadSayItAssetBundle and this call, or the path points outside the held bundle.
        /// </summary>
        public TextAsset GetSayItText(int inPackId, int inDictId)
        {
            TextAsset text = null;
            if (m_sayItAssetBundle != null)
            {
                // Clearing the shared builder first keeps each path from being appended to the
                // previous one; every SayIt getter does the same.
                sayItFilePath.Length = 0;
                if (PlayData.Instance.isOrganization)
                {
                    if (PlayData.Instance.isTeachingMaterialsID != 0)
                    {
                        // The teaching materials id is concatenated into the format string itself,
                        // so only pack and dictionary ids pass through the {0} and {1}
                        // placeholders.
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/sayit.csv", inPackId, inDictId);
                    }
                    else
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/sayit.csv", inPackId, inDictId);
                    }
                }
                else
                {
                    sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SayIt/{0}/{1}/sayit.csv", inPackId, inDictId);
                }
                Debug.Log(sayItFilePath.ToString());
                text = m_sayItAssetBundle.LoadAsset<TextAsset>(sayItFilePath.ToString());
                Debug.Log(text.text);
            }

            return text;
        }

        /// <summary>
        /// Same path rule as GetSayItText with mix_dict_dfa.txt as the file name.
        /// </summary>
        public TextAsset GetSayItDfa(int inPackId, int inDictId)
        {
            TextAsset text = null;
            if (m_sayItAssetBundle != null)
            {
                sayItFilePath.Length = 0;
                if (PlayData.Instance.isOrganization)
                {
                    if (PlayData.Instance.isTeachingMaterialsID != 0)
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/mix_dict_dfa.txt", inPackId, inDictId);
                    }
                    else
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/mix_dict_dfa.txt", inPackId, inDictId);
                    }
                }
                else
                {
                    sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SayIt/{0}/{1}/mix_dict_dfa.txt", inPackId, inDictId);
                }
                text = m_sayItAssetBundle.LoadAsset<TextAsset>(sayItFilePath.ToString());
            }

            return text;
        }

        /// <summary>
        /// Same path rule with mix_dict_dict.txt as the file name.
        /// </summary>
        public TextAsset GetSayItDict(int inPackId, int inDictId)
        {
            TextAsset text = null;
            if (m_sayItAssetBundle != null)
            {
                sayItFilePath.Length = 0;
                if (PlayData.Instance.isOrganization)
                {
                    if (PlayData.Instance.isTeachingMaterialsID != 0)
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/mix_dict_dict.txt", inPackId, inDictId);
                    }
                    else
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/mix_dict_dict.txt", inPackId, inDictId);
                    }
                }
                else
                {
                    sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SayIt/{0}/{1}/mix_dict_dict.txt", inPackId, inDictId);
                }
                text = m_sayItAssetBundle.LoadAsset<TextAsset>(sayItFilePath.ToString());
            }

            return text;
        }
        /// <summary>
        /// Same path rule with mix_dict_dict_kje.txt as the file name.
        /// </summary>
        public TextAsset GetSayItDictKje(int inPackId, int inDictId)
        {
            TextAsset text = null;
            if (m_sayItAssetBundle != null)
            {
                sayItFilePath.Length = 0;
                if (PlayData.Instance.isOrganization)
                {
                    if (PlayData.Instance.isTeachingMaterialsID != 0)
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/mix_dict_dict_kje.txt", inPackId, inDictId);
                    }
                    else
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/mix_dict_dict_kje.txt", inPackId, inDictId);
                    }
                }
                else
                {
                    sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SayIt/{0}/{1}/mix_dict_dict_kje.txt", inPackId, inDictId);
                }
                text = m_sayItAssetBundle.LoadAsset<TextAsset>(sayItFilePath.ToString());
            }

            return text;
        }

        /// <summary>
        /// Loads the clip for entry inCnt with voice type and speed fixed at 0. The file name comes
        /// from GetChromeSayItVoiceFileName with its .mp3 removed, because the format string adds
        /// .mp3 again: inCnt 2 gives 2_w_0, so pack 5 and dictionary 2 resolve to
        /// .../SayIt/5/2/2_w_0.mp3.
        /// </summary>
        public AudioClip GetSayItAudioClip(int inPackId, int inDictId, int inCnt = 1)
        {
            AudioClip audioObject = null;
            if (m_sayItAssetBundle != null)
            {
                sayItFilePath.Length = 0;
                if (PlayData.Instance.isOrganization)
                {
                    var fileName = GetChromeSayItVoiceFileName(inCnt, 0, 0).Replace(".mp3", "");

                    if (PlayData.Instance.isTeachingMaterialsID != 0)
                    {
                        sayItFilePath.AppendFormat(
                                                   "Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID +
                                                   "/{0}/{1}/{2}.mp3", inPackId, inDictId, fileName);
                    }
                    else
                    {
                        sayItFilePath.AppendFormat(
                                                   "Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" +
                                                   PlayData.Instance.isAffiliationID + "/{0}/{1}/{2}.mp3", inPackId, inDictId, fileName);
                    }
                }
                else
                {
                    var fileName = GetChromeSayItVoiceFileName(inCnt, 0, 0).Replace(".mp3", "");
                    sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SayIt/{0}/{1}/{2}.mp3", inPackId, inDictId, fileName);
                }
                Debug.Log("音声ファイル：" + sayItFilePath.ToString());
                audioObject = m_sayItAssetBundle.LoadAsset<AudioClip>(sayItFilePath.ToString());
                // Records under the count alone whether the clip was found.
                VoiceManager.SetDebugValue(inCnt.ToString(), audioObject != null);
            }
            return audioObject;
        }

        /// <summary>
        /// Variant that passes voice type and speed through to the file name, e.g. inCnt 3, type 1
        /// and speed 2 give 3_m_2.mp3. Unlike the other SayIt getters it logs an error and returns
        /// early when no bundle is held, and logs again when the clip is missing.
        /// </summary>
        public AudioClip GetSayItAudioClip_ChromeMp3(int inPackId, int inDictId
                                                     , int inCnt = 1, int inVoiceType = 0, int inVoiceSpeed = 0)
        {
            if (m_sayItAssetBundle == null)
            {
                Debug.LogError("Assetbundleが見つかりませんでした_SayItChrome : " + m_sayItAssetBundle);
                return null;
            }

            sayItFilePath.Length = 0;
            var fileName = GetChromeSayItVoiceFileName(inCnt, inVoiceType, inVoiceSpeed);

            if (PlayData.Instance.isOrganization)
            {
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    sayItFilePath.AppendFormat(
                                               "Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID +
                                               "/{0}/{1}/{2}", inPackId, inDictId, fileName);
                }
                else
                {
                    sayItFilePath.AppendFormat(
                                               "Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" +
                                               PlayData.Instance.isAffiliationID + "/{0}/{1}/{2}", inPackId, inDictId, fileName);
                }
            }
            else
            {
                sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SayIt/{0}/{1}/{2}", inPackId, inDictId, fileName);
            }

            var audioObject = m_sayItAssetBundle.LoadAsset<AudioClip>(sayItFilePath.ToString());

            if (audioObject == null)
                Debug.LogError("音声ファイルが見つかりませんでした_SayItChrome : " + sayItFilePath.ToString());

            // The debug key here is pack/dictionary/file, e.g. 5/2/3_m_2.mp3, not the bare count
            // used by GetSayItAudioClip.
            VoiceManager.SetDebugValue(inPackId + "/" + inDictId + "/" + fileName,
                                       audioObject != null);

            return audioObject;
        }

        /// <summary>
        /// Joins count, a voice letter and speed as {count}_{letter}_{speed}.mp3, with inVoiceType
        /// indexing VOICE_TYPE_CHAR: 0 gives w, 1 m, 2 c, so (1, 2, 0) gives 1_c_0.mp3. Any type
        /// outside 0 to 2 throws IndexOutOfRangeException; count and speed are written as given,
        /// negatives included.
        /// </summary>
        public string GetChromeSayItVoiceFileName(int inCnt = 1, int inVoiceType = 0, int inVoiceSpeed = 0)
        {
            return $"{inCnt}_{VOICE_TYPE_CHAR[inVoiceType]}_{inVoiceSpeed}.mp3";
        }

        /// <summary>
        /// Same path rule as the SayIt text getters with name plus .png as the file, e.g.
        /// .../SayIt/5/2/{name}.png.
        /// </summary>
        public Texture GetSayItImage(int inPackId, int inDictId, string name)
        {
            Texture image = null;
            if (m_sayItAssetBundle != null)
            {
                sayItFilePath.Length = 0;
                if (PlayData.Instance.isOrganization)
                {
                    if (PlayData.Instance.isTeachingMaterialsID != 0)
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/{2}.png", inPackId, inDictId, name);
                    }
                    else
                    {
                        sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/{2}.png", inPackId, inDictId, name);
                    }
                }
                else
                {
                    sayItFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SayIt/{0}/{1}/{2}.png", inPackId, inDictId, name);
                }
                Debug.Log(sayItFilePath.ToString());

                image = m_sayItAssetBundle.LoadAsset<Texture>(sayItFilePath.ToString());
            }

            return image;
        }

        /// <summary>
        /// Releases by the stored name and clears the field; a second call does nothing.
        /// </summary>
        public void UnloadSayItAssetBundle()
        {
            if (m_sayItAssetBundle != null)
            {
                AssetBundleManager.Instance.UnloadAssetBundle(m_sayItAssetName, true);
                m_sayItAssetBundle = null;
            }
        }

        private string m_scenarioAssetName = "";
        private string m_sayItAssetName = "";
        /// <summary>
        /// Shared by all SayIt getters and cleared at the start of each; a string already taken
        /// with ToString stays as it is, but the builder's content is replaced by the next getter.
        /// </summary>
        private StringBuilder sayItFilePath = new StringBuilder();

        private AssetBundle m_sayItAssetBundle;

        /// <summary>
        /// Holds the speaking-training bundle spkngtr_{questId}, e.g. spkngtr_4, in the same fields
        /// the ORG loader uses; the organization flags are not consulted.
        /// </summary>
        public void LoadSpeachTrainingAssetBundle(int questId)
        {
            m_speachAssetName = "spkngtr_" + questId;
            m_speachAssetBundle = AssetBundleManager.Instance.GetAssetBundle(m_speachAssetName);
        }

        public TextAsset GetSpkngTrText(int questId)
        {
            TextAsset text = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                // Quest 4 reads Assets/Project/Data/AssetBundle/SpkngTr/4/data.csv from the held
                // bundle; the DFA and dictionary getters below differ only in file name.
                speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SpkngTr/{0}/data.csv", questId);

                text = m_speachAssetBundle.LoadAsset<TextAsset>(speachFilePath.ToString());
            }

            return text;
        }

        public TextAsset GetSpkngTrDfa(int questId)
        {
            TextAsset text = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SpkngTr/{0}/mix_dict_dfa.txt", questId);
                text = m_speachAssetBundle.LoadAsset<TextAsset>(speachFilePath.ToString());
            }

            return text;
        }

        public TextAsset GetSpkngtTrDict(int questId)
        {
            TextAsset text = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SpkngTr/{0}/mix_dict_dict.txt", questId);
                text = m_speachAssetBundle.LoadAsset<TextAsset>(speachFilePath.ToString());
            }

            return text;
        }

        public TextAsset GetSpkngTrDictKje(int questId)
        {
            TextAsset text = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SpkngTr/{0}/mix_dict_dict_kje.txt", questId);
                text = m_speachAssetBundle.LoadAsset<TextAsset>(speachFilePath.ToString());
            }

            return text;
        }

        public AudioClip GetSpkngTrAudioClip(int questId, int inCnt = 1)
        {
            AudioClip audioObject = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;

                // The file name comes from fixed arguments (1, 0, 0), which give 1_w_0, so quest 4
                // resolves to .../SpkngTr/4/1_w_0.mp3.
                var fileName = GetChromeSayItVoiceFileName(1, 0, 0).Replace(".mp3", "");

                speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SpkngTr/{0}/{1}.mp3", questId, fileName);
                Debug.LogWarning("音声:" + speachFilePath.ToString());
                audioObject = m_speachAssetBundle.LoadAsset<AudioClip>(speachFilePath.ToString());

                VoiceManager.SetDebugValue(fileName, audioObject != null);
            }

            return audioObject;
        }

        public Texture GetSpkngTrImage(int questId, string name)
        {
            Texture image = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                // Image path is .../SpkngTr/{quest}/{name}.png inside the held bundle.
                speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/SpkngTr/{0}/{1}.png", questId, name);
                image = m_speachAssetBundle.LoadAsset<Texture>(speachFilePath.ToString());
            }

            return image;
        }

        /// <summary>
        /// Releases by the stored name and clears the field; since normal and ORG loaders share
        /// these fields, it releases whichever bundle was loaded last.
        /// </summary>
        public void UnLoadSpeachTrainingAssetBundle()
        {
            if (m_speachAssetBundle != null)
            {
                AssetBundleManager.Instance.UnloadAssetBundle(m_speachAssetName, true);
                m_speachAssetBundle = null;
            }
        }

        /// <summary>
        /// Shared by the normal and ORG speaking-training loaders and getters; the loader called
        /// last decides which bundle the getters read and which name both unload methods pass.
        /// </summary>
        private string m_speachAssetName = "";
        private StringBuilder speachFilePath = new StringBuilder();
        private AssetBundle m_speachAssetBundle;

        /// <summary>
        /// Always builds an organization name, whatever isOrganization says: teaching materials id
        /// 9 and quest 4 give org_9_4, and with that id 0, organization 12 and affiliation 3 give
        /// org_12_3_4.
        /// </summary>
        public void LoadSpeachTrainingAssetBundleORG(int questId)
        {
            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                m_speachAssetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                m_speachAssetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }
            m_speachAssetBundle = AssetBundleManager.Instance.GetAssetBundle(m_speachAssetName);
        }

        /// <summary>
        /// ORG paths add inCnt as a folder under the quest: quest 4 and inCnt 2 give
        /// Assets/Project/Data/AssetBundle/Organization/9/4/2/data.csv with teaching materials id
        /// 9, or Organization/12/3/4/2/data.csv otherwise. The DFA, dictionary, audio and image ORG
        /// getters use the same folder.
        /// </summary>
        public TextAsset GetSpkngTrTextORG(int questId, int inCnt)
        {
            TextAsset text = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/data.csv", questId, inCnt);
                }
                else
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/data.csv", questId, inCnt);
                }
                text = m_speachAssetBundle.LoadAsset<TextAsset>(speachFilePath.ToString());
            }

            return text;
        }

        public TextAsset GetSpkngTrDfaORG(int questId, int inCnt)
        {
            TextAsset text = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/mix_dict_dfa.txt", questId, inCnt);
                }
                else
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/mix_dict_dfa.txt", questId, inCnt);
                }
                text = m_speachAssetBundle.LoadAsset<TextAsset>(speachFilePath.ToString());
            }

            return text;
        }

        public TextAsset GetSpkngtTrDictORG(int questId, int inCnt)
        {
            TextAsset text = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/mix_dict_dict.txt", questId, inCnt);
                }
                else
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/mix_dict_dict.txt", questId, inCnt);
                }
                text = m_speachAssetBundle.LoadAsset<TextAsset>(speachFilePath.ToString());
            }

            return text;
        }

        public TextAsset GetSpkngTrDictKjeORG(int questId, int inCnt)
        {
            TextAsset text = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/mix_dict_dict_kje.txt", questId, inCnt);
                }
                else
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/mix_dict_dict_kje.txt", questId, inCnt);
                }
                text = m_speachAssetBundle.LoadAsset<TextAsset>(speachFilePath.ToString());
            }

            return text;
        }

        /// <summary>
        /// inIndex chooses the file and inCnt the folder: quest 4, inCnt 2 and inIndex 3 give
        /// .../Organization/9/4/2/3_w_0.mp3 with teaching materials id 9.
        /// </summary>
        public AudioClip GetSpkngTrAudioClipORG(int questId, int inCnt, int inIndex = 1)
        {
            AudioClip audioObject = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;

                var fileName = GetChromeSayItVoiceFileName(inIndex, 0, 0).Replace(".mp3", "");

                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/{2}.mp3", questId, inCnt, fileName);
                }
                else
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/{2}.mp3", questId, inCnt, fileName);
                }
                audioObject = m_speachAssetBundle.LoadAsset<AudioClip>(speachFilePath.ToString());
            }
            // Sits after the if block, so it also runs when no bundle is held.
            VoiceManager.SetDebugValue(speachFilePath.ToString(), audioObject != null);
            return audioObject;
        }

        public Texture GetSpkngTrImageORG(int questId, string name, int inCnt)
        {
            Texture image = null;
            if (m_speachAssetBundle != null)
            {
                speachFilePath.Length = 0;
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    // e.g. .../Organization/9/4/2/{name}.png for quest 4 and inCnt 2 with teaching
                    // materials id 9.
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isTeachingMaterialsID + "/{0}/{1}/{2}.png", questId, inCnt, name);
                }
                else
                {
                    speachFilePath.AppendFormat("Assets/Project/Data/AssetBundle/Organization/" + PlayData.Instance.isOrganizationID + "/" + PlayData.Instance.isAffiliationID + "/{0}/{1}/{2}.png", questId, inCnt, name);
                }
                image = m_speachAssetBundle.LoadAsset<Texture>(speachFilePath.ToString());
            }

            return image;
        }

        /// <summary>
        /// Same effect as UnLoadSpeachTrainingAssetBundle, since both read the shared name and
        /// bundle fields.
        /// </summary>
        public void UnLoadSpeachTrainingAssetBundleORG()
        {
            if (m_speachAssetBundle != null)
            {
                AssetBundleManager.Instance.UnloadAssetBundle(m_speachAssetName, true);
                m_speachAssetBundle = null;
            }
        }

        /// <summary>
        /// Shared lookup for the commontext_project bundle that most configuration and master text
        /// getters route through; it logs the asset name and bundle on every call and returns null
        /// when the bundle or asset is missing. The bundle is fetched each time and never unloaded
        /// here.
        /// </summary>
        public TextAsset GetCommonTextAsset(string assetName)
        {
            TextAsset text = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");
            Debug.Log($" {nameof(GetCommonTextAsset)}{assetName}/{assetBundle}");
            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>(assetName);
            }
            return text;
        }

        /// <summary>
        /// chatGPT AES共通キー
        /// </summary>
        public TextAsset GetChatGPTAESKey(bool isAzure = false)
        {
            // isAzure true selects azure_chatgpt_key_aes and false chatgpt_key_aes; the TextAsset
            // is returned unprocessed.
            return (isAzure == true) ? GetCommonTextAsset("azure_chatgpt_key_aes") : GetCommonTextAsset("chatgpt_key_aes");
        }

        /// <summary>
        /// chatGPT AES共通キー
        /// </summary>
        public TextAsset GeAzureAESKey(bool isAzure = false)
        {
            // isAzure true selects azure_transcription_key_aes and false chatgpt_key_aes.
            return (isAzure == true) ? GetCommonTextAsset("azure_transcription_key_aes") : GetCommonTextAsset("chatgpt_key_aes");
        }

        public TextAsset GeAzureContentsFilter()
        {
            return GetCommonTextAsset("ai_error_messages");
        }

        /// <summary>
        /// ユーザ名禁止ワードリスト
        /// </summary>
        public TextAsset GetNGWord()
        {
            return GetCommonTextAsset("forbidden_word_list");
        }

        public TextAsset GetMiniGameAlphabetPhonics()
        {
            return GetCommonTextAsset("minigame_alphabet_phonics_org");
        }

        public TextAsset GetMiniGameAllAnswer()
        {
            return GetCommonTextAsset("minigame_all_answer_org");
        }

        public TextAsset GetMiniGameLevelAnswer(int level)
        {
            // The level is written in decimal into the name, e.g. level 3 gives
            // minigame_level3_answer; there is no range check, so a level with no asset gives
            // null.
            return GetCommonTextAsset("minigame_level" + level + "_answer");
        }

        public AudioClip GetVocabularyAudioClip(string moji, string fileName)
        {
            // The bundle is chosen by the first character of moji, case preserved: apple gives
            // vocabularybook_a and Apple vocabularybook_A. An empty moji throws
            // ArgumentOutOfRangeException from Substring, and null throws NullReferenceException.
            var _assetName = moji.Substring(0, 1);
            AudioClip _clip = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("vocabularybook_" + _assetName);
            if (assetBundle != null)
            {
                _clip = assetBundle.LoadAsset<AudioClip>(fileName);
            }
            return _clip;
        }

        public AudioClip GetSentenceAudioClip(string fileName)
        {
            AudioClip _clip = null;
            var _assetName = "sentencebook_voice";
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            if (assetBundle != null)
            {
                _clip = assetBundle.LoadAsset<AudioClip>(fileName);
            }
            return _clip;
        }

        public AudioClip GetPhonicsAudioClip(string fileName)
        {
            AudioClip _clip = null;
            var _assetName = "phonicsfestival_ap";
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            if (assetBundle != null)
            {
                // Asset names inside phonicsfestival_ap carry an ap_ prefix, so fileName x loads
                // ap_x; GetPhonicsVoiceAudioClip does the same with ans_ in phonicsfestival_ans.
                _clip = assetBundle.LoadAsset<AudioClip>("ap_" + fileName);
            }
            return _clip;
        }

        public AudioClip GetPhonicsVoiceAudioClip(string fileName)
        {
            AudioClip _clip = null;
            var _assetName = "phonicsfestival_ans";

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            if (assetBundle != null)
            {
                _clip = assetBundle.LoadAsset<AudioClip>("ans_" + fileName);
            }
            return _clip;
        }

        public TextAsset GetSentenceGameImageIdList()
        {
            return GetCommonTextAsset("minigame_sentence_image_org");
        }
        public TextAsset GetSentenceGameSelectWord()
        {
            return GetCommonTextAsset("minigame_sentence_selectword_org");
        }
        public TextAsset GetSentenceGameQuestionByLevel(int level)
        {
            // e.g. level 2 gives minigame_sentence_level2.
            return GetCommonTextAsset("minigame_sentence_level" + level);
        }

        /// <summary>
        /// Always uses an organization bundle name, org_9_4 for teaching materials id 9 and quest 4
        /// or org_12_3_4 for organization 12 and affiliation 3, without checking isOrganization;
        /// the asset name follows GetMiniGameLevelAnswer, e.g. minigame_level3_answer.
        /// </summary>
        public TextAsset GetMiniGameLevelAnswerORG(int level, int questId)
        {
            TextAsset text = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetMiniGameLevelAnswerORG)}{_assetName}/{assetBundle}");
            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("minigame_level" + level + "_answer");
            }
            return text;
        }

        /// <summary>
        /// Reads the level stored as text in the level asset of the quest's organization bundle,
        /// named as in GetMiniGameLevelAnswerORG; 1 comes back when the bundle or asset is missing.
        /// All asset names of the bundle are logged first.
        /// </summary>
        public int GetMiniGameLevelOrg(int questId)
        {
            var _level = 1;

            TextAsset text = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetMiniGameLevelOrg)} {_assetName}/{assetBundle}");

            // The asset names are listed only when the bundle exists, so a missing bundle reaches
            // the null check below.
            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("level");
                if (text != null)
                {
                    // int.TryParse sets _level to 0 when the text is not a number, so unparsable
                    // content gives level 0, not the default 1. Only a missing "level" asset keeps
                    // 1.
                    int.TryParse(text.text, out _level);
                }
            }

            return _level;
        }

        /// <summary>
        /// Same bundle naming as GetMiniGameLevelAnswerORG; logs the bundle's asset names and loads
        /// minigame_sentence_level{level}.
        /// </summary>
        public TextAsset GetSentenceGameQuestionByLevelORG(int level, int questId)
        {
            TextAsset text = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetSentenceGameQuestionByLevelORG)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("minigame_sentence_level" + level);
            }
            return text;
        }

        /// <summary>
        /// Reads an integer quota from the quota asset of the quest's organization bundle; 0 comes
        /// back when the bundle or asset is missing, and also when the text does not parse, since
        /// TryParse writes 0 on failure.
        /// </summary>
        public int GetMiniGameQuotaOrg(int questId)
        {
            var _quota = 0;

            TextAsset text = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetMiniGameQuotaOrg)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("quota");
                if (text != null)
                {
                    // TryParse with default number styles accepts leading and trailing white space
                    // and a sign, so a text of 15 followed by a newline gives 15, while 1.5 or 15a
                    // give 0.
                    int.TryParse(text.text, out _quota);
                }
            }

            return _quota;
        }

        /// <summary>
        /// Stores the bundle used by GetLightningGamePictureImage: lg_4 for quest 4, or for
        /// organization accounts org_9_4 or org_12_3_4 as in the other organization names. The
        /// previous bundle in the field is replaced without being unloaded here.
        /// </summary>
        public void SetLightningGameAssetBundle(int questId)
        {
            string _assetName = null;

            //アセットバンドル名称
            if (PlayData.Instance.isOrganization)
            {
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
                }
                else
                {
                    _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
                }
            }
            else
            {
                _assetName = "lg_" + questId;
            }

            //　アセットバンドルを取得
            lightningGameAssetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
        }

        /// <summary>
        /// Read only by GetLightningGamePictureImage; the other lightning getters fetch their
        /// bundle afresh on each call.
        /// </summary>
        private AssetBundle lightningGameAssetBundle;

        /// <summary>
        /// Fetches the quest's organization bundle on every call, logs all its asset names and
        /// loads minigame_lightning_touch_para; the three ORG getters below differ only in the
        /// asset they load.
        /// </summary>
        public TextAsset GetLightningGameParameterORG(int questId)
        {
            TextAsset text = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningGameParameterORG)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("minigame_lightning_touch_para");
            }
            return text;
        }

        public TextAsset GetLightningGameWordInfosORG(int questId)
        {
            TextAsset text = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningGameWordInfosORG)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("minigame_lightning_touch");
            }
            return text;
        }

        public TextAsset GetLightningGameQuestionParameterORG(int questId)
        {
            TextAsset text = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningGameQuestionParameterORG)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                // This ORG question-parameter asset is lightning_touch_para, without the minigame_
                // prefix of GetLightningGameParameterORG.
                text = assetBundle.LoadAsset<TextAsset>("lightning_touch_para");
            }
            return text;
        }

        public TextAsset GetLightningGameQuestionsORG(int questId)
        {
            TextAsset text = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningGameQuestionsORG)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                // Always loads lightning_touch_1; the quest id selects only the bundle.
                text = assetBundle.LoadAsset<TextAsset>("lightning_touch_1");
            }
            return text;
        }

        /// <summary>
        /// Loads a clip by bare file name from the quest's organization bundle and records under
        /// that file name whether it was found.
        /// </summary>
        public AudioClip GetLightningAudioClip(string fileName, int questId)
        {
            AudioClip _clip = null;
            string _assetName = null;

            if (PlayData.Instance.isTeachingMaterialsID != 0)
            {
                _assetName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + questId;
            }
            else
            {
                _assetName = "org_" + PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + questId;
            }

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningAudioClip)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                _clip = assetBundle.LoadAsset<AudioClip>(fileName);
            }

            VoiceManager.SetDebugValue(fileName, _clip != null);
            return _clip;
        }

        //    ↑Org　  ｜　　↓一般

        public TextAsset GetLightningGameParameter(int questId)
        {
            TextAsset text = null;
            string _assetName = "lg_" + questId;

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningGameParameter)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("minigame_lightning_touch_para");
            }
            return text;
        }

        public TextAsset GetLightningGameWordInfos(int questId)
        {
            TextAsset text = null;
            string _assetName = "lg_" + questId;

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningGameWordInfos)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("minigame_lightning_touch");
            }
            return text;
        }

        public TextAsset GetLightningGameQuestionParameter(int questId)
        {
            TextAsset text = null;
            string _assetName = "lg_" + questId;

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningGameQuestionParameter)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("lightning_touch_para");
            }
            return text;
        }

        public TextAsset GetLightningGameQuestions(int questId)
        {
            TextAsset text = null;
            string _assetName = "lg_" + questId;

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningGameQuestions)} {_assetName}/{assetBundle}");

            var list = assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
            foreach (string str in list)
            {
                Debug.Log(str ?? "");
            }

            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("lightning_touch_1");
            }
            return text;
        }

        /// <summary>
        /// General-account clip lookup in lg_{questId}; unlike the ORG form it neither lists the
        /// bundle's assets nor records a debug value.
        /// </summary>
        public AudioClip GetLightningAudioClipNomal(string fileName, int questId)
        {
            AudioClip _clip = null;
            string _assetName = "lg_" + questId;

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(_assetName);
            Debug.Log($" {nameof(GetLightningAudioClip)} {_assetName}/{assetBundle}");

            if (assetBundle != null)
            {
                _clip = assetBundle.LoadAsset<AudioClip>(fileName);
            }
            return _clip;
        }

        /// <summary>
        /// Needs SetLightningGameAssetBundle first; the asset name is correctInCorrectId written in
        /// decimal, e.g. 12 loads asset 12. Null when no bundle is set or the asset is missing.
        /// </summary>
        public Texture GetLightningGamePictureImage(int questionId, int correctInCorrectId)
        {
            Texture image = null;
            if (lightningGameAssetBundle != null)
            {
                image = lightningGameAssetBundle.LoadAsset<Texture>(correctInCorrectId.ToString());
            }

            return image;
        }

        /// <summary>
        /// Cache for GetLive2DDatas; null until the commontext_project bundle has been found once.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> live2DDatas;

        /// <summary>
        /// live2Dの表情データを作成する
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> GetLive2DDatas()
        {
            // Parses the ChearToNumber text once into a map from the first comma-separated field
            // to the second, e.g. a line a,b,c adds key a with value b and ignores c. Lines with
            // fewer than two fields are skipped, and a duplicate key makes Dictionary.Add throw
            // ArgumentException. With no bundle the cache stays null and the next call tries
            // again; with the bundle but no asset, an empty map is cached for good.
            if (live2DDatas == null)
            {
                var assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");

                if (assetBundle != null)
                {
                    TextAsset textAss = assetBundle.LoadAsset<TextAsset>("ChearToNumber");
                    live2DDatas = new System.Collections.Generic.Dictionary<string, string>();
                    if (textAss != null)
                    {
                        System.IO.StringReader reader = new System.IO.StringReader(textAss.text);
                        // Peek returns -1 only at the end of the text, so the loop reads every
                        // line, including a last one without a newline.
                        while (reader.Peek() > -1)
                        {
                            string strLine = reader.ReadLine();
                            string[] listLine = strLine.Split(',');
                            if (listLine.Length >= 2)
                            {
                                live2DDatas.Add(listLine[0], listLine[1]);
                            }
                        }
                    }
                }
            }

            return live2DDatas;
        }

        /// <summary>
        /// Translates name through the ChearToNumber map, loads every asset of bundle ch_{mapped}
        /// and clones the GameObject that has a CubismModel component. A name missing from the map
        /// throws KeyNotFoundException, and a null map throws NullReferenceException.
        /// </summary>
        public GameObject GetScenarioCharacter(string name)
        {
            GetLive2DDatas();

            name = live2DDatas[name];
            Object[] objects = null;

            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("ch_" + name);
            if (assetBundle != null)
            {
                objects = assetBundle.LoadAllAssets();
            }

            GameObject c = null;
            if (objects != null)
            {
                for (int i = 0; i < objects.Length; ++i)
                {
                    try
                    {
                        // Assets that are not GameObjects fail this cast and the catch skips them.
                        // If several GameObjects carry a CubismModel, the last one in load order
                        // wins.
                        GameObject g = (GameObject)objects[i];
                        if (g.GetComponent<CubismModel>() != null)
                        {
                            c = g;
                        }
                    }
                    catch (System.Exception e)
                    {
                        string strErrorMessage = e.Message;
                    }
                }
            }

            GameObject g_ = null;
            if (c != null)
            {
                // Returns a new instance in the scene, not the bundle's prefab, or null when no
                // asset qualified.
                g_ = Instantiate(c);
            }

            return g_;
        }

        public Texture GetScenarioTextureResources(string name)
        {
            // Reads from Resources under Textures/000_Common/; unlike
            // GetScenarioTextureBackground, no bundle is involved.
            return Resources.Load<Texture>("Textures/000_Common/" + name);
        }

        public Texture GetScenarioTextureBackground(string name)
        {
            // The bundle is bg_{name} and the asset inside has the same name, e.g. name x loads
            // asset x from bg_x.
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("bg_" + name);

            Object texture = null;
            if (assetBundle != null)
            {
                texture = assetBundle.LoadAsset(name);
            }

            return (Texture)texture;
        }

        public RenderTexture GetScenarioRenderTexture(string name)
        {
            return Resources.Load<RenderTexture>("Textures/000_Common/" + name);
        }

        private AssetBundle m_juliusAssetBundle;

        /// <summary>
        /// Loads the ju_0 bundle only when none is held, so repeated calls reuse it; all Julius
        /// getters read this field.
        /// </summary>
        public void LoadJuliusAssetBundle()
        {
            if (m_juliusAssetBundle == null)
            {
                m_juliusAssetBundle = AssetBundleManager.Instance.GetAssetBundle("ju_0");
            }
        }

        public byte[] GetJuliusConfig()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                text = m_juliusAssetBundle.LoadAsset<TextAsset>("config_endz_mono16_train5.bytes");
            }

            return text.bytes;
        }
        public byte[] GetJuliusConfigKje()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                // KJEAcousticModelControlFlag false selects config_endz_kje.bytes and true
                // config_endz_kje_ptm.bytes; GetJuliusMixKje switches its model file on the same
                // flag.
                if (!PlayData.Instance.KJEAcousticModelControlFlag)
                {
                    text = m_juliusAssetBundle.LoadAsset<TextAsset>("config_endz_kje.bytes");
                }
                else
                {
                    text = m_juliusAssetBundle.LoadAsset<TextAsset>("config_endz_kje_ptm.bytes");
                }
            }

            return text.bytes;
        }

        public byte[] GetJuliusMix()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                text = m_juliusAssetBundle.LoadAsset<TextAsset>("bin_mix_hmmdefs_mono16_train5.bytes");
            }

            return text.bytes;
        }

        public byte[] GetJuliusMixKje()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                if (!PlayData.Instance.KJEAcousticModelControlFlag)
                {
                    // Flag false selects the mono16 train5 kje model file and true the ptm32
                    // train10 kje file, the latter also logged.
                    text = m_juliusAssetBundle.LoadAsset<TextAsset>("bin_mix_hmmdefs_mono16_train5_kje.bytes");
                }
                else
                {
                    text = m_juliusAssetBundle.LoadAsset<TextAsset>("bin_mix_hmmdefs_ptm32_train10_kje.bytes");
                    Debug.Log("[julius] kje ptm mode");
                }
            }

            return text.bytes;
        }

        public TextAsset GetJuliusHlistKje()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                text = m_juliusAssetBundle.LoadAsset<TextAsset>("mix_tiedlist.txt");
            }

            return text;
        }

        public byte[] GetJuliusGSHMMKje()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                text = m_juliusAssetBundle.LoadAsset<TextAsset>("bin_mix_gshmm.bytes");
            }

            return text.bytes;
        }

        public TextAsset GetJuliusDict()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                text = m_juliusAssetBundle.LoadAsset<TextAsset>("mix_dict_dict.txt");
            }

            return text;
        }

        public TextAsset GetJuliusDictKje()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                text = m_juliusAssetBundle.LoadAsset<TextAsset>("mix_dict_dict_kje.txt");
            }

            return text;
        }

        public TextAsset GetJulusDfa()
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                text = m_juliusAssetBundle.LoadAsset<TextAsset>("mix_dict_dfa.txt");
            }

            return text;
        }

        /// <summary>
        /// Selector for GetJuliusParameter and GetJuliusParameterMicBoost; each member maps to a
        /// fixed asset name in ju_0, not always its own name, e.g. iPadNonAGC loads iPad_v13 and
        /// CommonKje loads Common_kje.
        /// </summary>
        public enum JuliusParameter
        {
            Common = 0,
            CommonKje,
            CommonKjePTM,
            Android,
            iPad,
            iPhone,
            iPadNonAGC,
            iPhoneNonACG,
            Tailmargin_Default,
            Tailmargin_Short,
            Tailmargin_Long,
            Tailmargin_Multiple_Choice_Mode,
            Tailmargin_ManualMode,
            RNNoise,
            libfvad,
            ManualMode_Stop_Delay,
            VoiceLevel_Android,
            VoiceLevel_Iphone,
            VoiceLevel_Iphone_NonAGC,
            VoiceLevel_IPad,
            VoiceLevel_IPad_NonAGC,
            RejectLong_Auto,
            RejectLong_Manual,
        }

        /// <summary>
        /// Two kinds of case: unguarded loads return null when the asset is missing, while the
        /// Contains-guarded ones return a new TextAsset instead. With no Julius bundle held, every
        /// member gives null, guarded ones included.
        /// </summary>
        public TextAsset GetJuliusParameter(JuliusParameter inPara)
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                switch (inPara)
                {
                    case JuliusParameter.Common:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("Common");
                        break;

                    case JuliusParameter.CommonKje:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("Common_kje");
                        break;

                    case JuliusParameter.CommonKjePTM:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("Common_kje_ptm");
                        break;

                    case JuliusParameter.Android:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("Android");
                        break;

                    case JuliusParameter.iPad:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("iPad");
                        break;

                    case JuliusParameter.iPhone:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("iPhone");
                        break;

                    case JuliusParameter.iPadNonAGC:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("iPad_v13");
                        break;

                    case JuliusParameter.iPhoneNonACG:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("iPhone_v13");
                        break;

                    case JuliusParameter.Tailmargin_Default:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("tailmargin_default");
                        break;

                    case JuliusParameter.Tailmargin_Short:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("tailmargin_short");
                        break;

                    case JuliusParameter.Tailmargin_Long:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("tailmargin_long");
                        break;

                    case JuliusParameter.Tailmargin_Multiple_Choice_Mode:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("tailmargin_multiple_choice_mode");
                        break;

                    case JuliusParameter.Tailmargin_ManualMode:
                        if (!m_juliusAssetBundle.Contains("tailmargin_manual_mode"))
                        {
                            // Returning a newly constructed TextAsset means a missing optional
                            // asset yields an object rather than null.
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("tailmargin_manual_mode");
                        break;

                    case JuliusParameter.ManualMode_Stop_Delay:
                        if (!m_juliusAssetBundle.Contains("manualmode_stop_delay"))
                        {
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("manualmode_stop_delay");
                        break;

                    case JuliusParameter.RNNoise:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("RNNoise");
                        break;

                    case JuliusParameter.libfvad:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("libfvad");
                        break;

                    case JuliusParameter.VoiceLevel_Android:
                        if (!m_juliusAssetBundle.Contains("voicelevel_android"))
                        {
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("voicelevel_android");
                        break;

                    case JuliusParameter.VoiceLevel_Iphone:
                        if (!m_juliusAssetBundle.Contains("voicelevel_iphone"))
                        {
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("voicelevel_iphone");
                        break;

                    case JuliusParameter.VoiceLevel_Iphone_NonAGC:
                        if (!m_juliusAssetBundle.Contains("voicelevel_iphone_nonagc"))
                        {
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("voicelevel_iphone_nonagc");
                        break;

                    case JuliusParameter.VoiceLevel_IPad:
                        if (!m_juliusAssetBundle.Contains("voicelevel_ipad"))
                        {
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("voicelevel_ipad");
                        break;

                    case JuliusParameter.VoiceLevel_IPad_NonAGC:
                        if (!m_juliusAssetBundle.Contains("voicelevel_ipad_nonagc"))
                        {
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("voicelevel_ipad_nonagc");
                        break;

                    case JuliusParameter.RejectLong_Auto:
                        if (!m_juliusAssetBundle.Contains("rejectlong_auto"))
                        {
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("rejectlong_auto");
                        break;

                    case JuliusParameter.RejectLong_Manual:
                        if (!m_juliusAssetBundle.Contains("rejectlong_manual"))
                        {
                            return new TextAsset();
                        }
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("rejectlong_manual");
                        break;
                }
            }

            return text;
        }

        /// <summary>
        /// Mic boost variants exist only for the Android, iPad and iPhone members and the two
        /// non-AGC device members; Common logs that it has none, and every other member, like a
        /// missing bundle, gives null.
        /// </summary>
        public TextAsset GetJuliusParameterMicBoost(JuliusParameter inPara)
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                switch (inPara)
                {
                    case JuliusParameter.Common:
                        Debug.Log("Commonのブーストデータはありません。");
                        break;

                    case JuliusParameter.Android:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("Android_MicBoost");
                        break;

                    case JuliusParameter.iPad:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("iPad_MicBoost");
                        break;

                    case JuliusParameter.iPhone:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("iPhone_MicBoost");
                        break;

                    case JuliusParameter.iPadNonAGC:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("iPad_MicBoost_v13");
                        break;

                    case JuliusParameter.iPhoneNonACG:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("iPhone_MicBoost_v13");
                        break;
                }
            }
            return text;
        }

        public TextAsset GetJuliusParameterCommonInfo(int number)
        {
            TextAsset text = null;
            if (m_juliusAssetBundle != null)
            {
                // 0 loads Common_00 and 1 loads Common_01; any other number gives null.
                switch (number)
                {
                    case 0:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("Common_00");
                        break;

                    case 1:
                        text = m_juliusAssetBundle.LoadAsset<TextAsset>("Common_01");
                        break;
                }
            }

            return text;
        }

        /// <summary>
        /// Deferred by one frame like UnloadVoiceTextAssetBundle. The field is cleared only in that
        /// next frame, so a LoadJuliusAssetBundle call made before then still sees the old bundle
        /// and skips loading, and the coroutine then releases it.
        /// </summary>
        public void UnLoadJuliusAssetBundle()
        {
            StartCoroutine(CoUnLoadJuliusAssetBundle());
        }

        private IEnumerator CoUnLoadJuliusAssetBundle()
        {
            yield return null;
            if (m_juliusAssetBundle != null)
            {
                AssetBundleManager.Instance.UnloadAssetBundle("ju_0", true);
                m_juliusAssetBundle = null;
            }
        }

        /// <summary>
        /// Finds the interior's format record, builds the bundle id from groupID and packID with
        /// the 0000 and 000000 patterns, or a fixed id when groupID equals the string 0000, and
        /// loads the item's own sprite through the string-id overload.
        /// </summary>
        public Sprite GetInterior(string name, bool inst = false)
        {
            InteriorData.InteriorFormat interiorFormat = InteriorManager.Instance.FindForItemID(name);
            string id = string.Format("{0:0000}", interiorFormat.groupID) + string.Format("{0:000000}", interiorFormat.packID);
            if (interiorFormat.groupID.Equals("0000")) id = "0000000000";
            string part = interiorFormat.itemId;
            return Instance.GetInterior(id, part, inst);
        }

        /// <summary>
        /// Same id rule as GetInterior by name; the asset name is the item name with part appended,
        /// not the record's itemId.
        /// </summary>
        public Sprite GetInteriorPart(string name, string part, bool inst = false)
        {
            InteriorData.InteriorFormat interiorFormat = InteriorManager.Instance.FindForItemID(name);
            string id = string.Format("{0:0000}", interiorFormat.groupID) + string.Format("{0:000000}", interiorFormat.packID);
            if (interiorFormat.groupID.Equals("0000")) id = "0000000000";
            return Instance.GetInterior(id, name + part, inst);
        }

        /// <summary>
        /// Loads sprite name from int_{id}, rebuilds it on an instantiated copy of its texture with
        /// the same rect, pivot and pixels per unit, then unloads the bundle in the same call. The
        /// returned sprite therefore uses its own texture copy, not the bundle's. Null when the
        /// bundle or sprite is missing.
        /// </summary>
        public Sprite GetInterior(string id, string name, bool inst = false)
        {
            Sprite sprite = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("int_" + id);
            if (assetBundle != null)
            {
                Sprite tbSprite = assetBundle.LoadAsset<Sprite>(name);
                if (tbSprite != null)
                {
                    sprite = UnityEngine.Sprite.Create(Instantiate(tbSprite.texture), tbSprite.rect, tbSprite.pivot, tbSprite.pixelsPerUnit);
                }
                AssetBundleManager.Instance.UnloadAssetBundle("int_" + id, true);
            }
            return sprite;
        }

        /// <summary>
        /// Thumbnail form of GetInterior by name; a missing format record gives null instead of an
        /// exception.
        /// </summary>
        public Sprite GetInteriorTn(string name, bool inst = false)
        {
            Sprite sprite = null;
            InteriorData.InteriorFormat interiorFormat = InteriorManager.Instance.FindForItemID(name);
            if (interiorFormat != null)
            {
                string id = string.Format("{0:0000}", interiorFormat.groupID) + string.Format("{0:000000}", interiorFormat.packID);
                if (interiorFormat.groupID.Equals("0000")) id = "0000000000";
                string part = interiorFormat.itemId;
                sprite = Instance.GetInteriorTn(id, part, inst);
            }
            return sprite;
        }

        /// <summary>
        /// Like GetInterior(id, name) with bundle int_tn_{id}, except that inst true keeps the
        /// bundle loaded and records it in the recent-use list, while false unloads it at once.
        /// </summary>
        public Sprite GetInteriorTn(string id, string name, bool inst = false)
        {
            Sprite sprite = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("int_tn_" + id);
            if (assetBundle != null)
            {
                Sprite tbSprite = assetBundle.LoadAsset<Sprite>(name);
                if (tbSprite != null)
                {
                    sprite = UnityEngine.Sprite.Create(Instantiate(tbSprite.texture), tbSprite.rect, tbSprite.pivot, tbSprite.pixelsPerUnit);
                }

                if (inst)
                {
                    AddInteriorTns("int_tn_" + id);
                }
                else
                {
                    AssetBundleManager.Instance.UnloadAssetBundle("int_tn_" + id, true);
                }
            }
            return sprite;
        }

        /// <summary>
        /// Names of thumbnail bundles kept loaded, oldest use first; AddInteriorTns keeps it
        /// ordered and bounded.
        /// </summary>
        private List<string> isInteriorTns = new List<string>();

        /// <summary>
        /// Marks a thumbnail bundle as most recently used. A name already present moves to the end.
        /// A new name first evicts and unloads the oldest when more than 10 are held, then goes at
        /// the end: at 10 entries a new name makes 11, and at 11 the oldest goes before the add, so
        /// at most 11 bundles stay loaded.
        /// </summary>
        private void AddInteriorTns(string inName)
        {
            int index = isInteriorTns.IndexOf(inName);
            if (index == -1)
            {
                if (isInteriorTns.Count > 10)
                {
                    string delName = isInteriorTns[0];
                    AssetBundleManager.Instance.UnloadAssetBundle(delName, true);
                    isInteriorTns.RemoveAt(0);
                }

                isInteriorTns.Add(inName);
                return;
            }
            isInteriorTns.RemoveAt(index);
            isInteriorTns.Add(inName);
        }

        public Sprite GetIcon(string id, string name)
        {
            // Loads the asset named id in bundle icon_{id} as a SpriteAtlas and returns its sprite
            // called name; a missing bundle or atlas raises NullReferenceException rather than
            // returning null.
            return ((UnityEngine.U2D.SpriteAtlas)AssetBundleManager.Instance.GetAssetBundle("icon_" + id).LoadAsset(id)).GetSprite(name);
        }

        /// <summary>
        /// Each member maps in GetItem to a sprite in atlas 0000 of bundle item_0000, named by a
        /// four-digit number that follows member order: Coin 0000 through ReformBook 0006.
        /// </summary>
        public enum ItemType
        {
            Coin = 0,
            Material,
            Battery,
            BatteryV,
            BatteryGold,
            NewStoreBook,
            ReformBook,
        }

        public Sprite GetItem(ItemType inItemType)
        {
            Sprite sprite = null;
            switch (inItemType)
            {
                case ItemType.Coin:
                    {
                        sprite = GetItem("0000", "0000");
                        break;
                    }
                case ItemType.Material:
                    {
                        sprite = GetItem("0000", "0001");
                        break;
                    }
                case ItemType.Battery:
                    {
                        sprite = GetItem("0000", "0002");
                        break;
                    }
                case ItemType.BatteryV:
                    {
                        sprite = GetItem("0000", "0003");
                        break;
                    }
                case ItemType.BatteryGold:
                    {
                        sprite = GetItem("0000", "0004");
                        break;
                    }
                // 開店権利書
                case ItemType.NewStoreBook:
                    {
                        sprite = GetItem("0000", "0005");
                        break;
                    }
                // 改装権利書
                case ItemType.ReformBook:
                    {
                        sprite = GetItem("0000", "0006");
                        break;
                    }
            }

            return sprite;
        }

        /// <summary>
        /// Loads atlas id from bundle item_{id} and returns its sprite called name, or null when no
        /// sprite has that name. A missing bundle gives null; a bundle without the atlas throws
        /// NullReferenceException.
        /// </summary>
        public Sprite GetItem(string id, string name)
        {
            Sprite sprite = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("item_" + id);
            if (assetBundle != null)
            {
                UnityEngine.U2D.SpriteAtlas tbSprite = (UnityEngine.U2D.SpriteAtlas)assetBundle.LoadAsset(id);
                sprite = tbSprite.GetSprite(name);
            }
            return sprite;
        }

        /// <summary>
        /// Forwards the reward's item type, item id and point type to the integer overload.
        /// </summary>
        public Sprite GetThumbnail(Reward reward)
        {
            return GetThumbnail(reward.itemType, reward.itemId, reward.pointType);
        }

        /// <summary>
        /// Picks a thumbnail by reward kind: points map to the Material or Coin sprite by point
        /// type, interiors to a kept-loaded thumbnail, items to the sprite of a known item id, and
        /// icons to a sprite of atlas 0000 named by the id in four digits, e.g. 7 gives 0007. Any
        /// combination not listed returns null.
        /// </summary>
        public Sprite GetThumbnail(int inItemType, int inItemId, int inPointType)
        {
            Sprite result = null;
            switch ((Reward.ItemType)inItemType)
            {
                case Reward.ItemType.Point:
                    {
                        switch ((Reward.PointType)inPointType)
                        {
                            case Reward.PointType.Material:
                                {
                                    result = GetItem(ItemType.Material);
                                    break;
                                }
                            case Reward.PointType.Coin:
                                {
                                    result = GetItem(ItemType.Coin);
                                    break;
                                }
                        }
                        break;
                    }
                case Reward.ItemType.Interior:
                    {
                        // inst true leaves the thumbnail bundle loaded and tracked by
                        // AddInteriorTns instead of unloading it after this call.
                        result = GetInteriorTn(inItemId.ToString(), true);
                        break;
                    }
                case Reward.ItemType.Item:
                    {
                        switch (inItemId)
                        {
                            case (int)PlayData.IapItem.LimitedBattery:
                                {
                                    result = GetItem(ItemType.Battery);
                                    break;
                                }
                            case (int)PlayData.IapItem.LimitedChargerV:
                                {
                                    result = GetItem(ItemType.BatteryV);
                                    break;
                                }
                            case (int)PlayData.IapItem.LimitedChargerGoldParchase:
                                {
                                    result = GetItem(ItemType.BatteryGold);
                                    break;
                                }
                            case (int)ItemCode.OpenAStore:
                                {
                                    result = GetItem(ItemType.NewStoreBook);
                                    break;
                                }
                            case (int)ItemCode.Reconstruction:
                                {
                                    result = GetItem(ItemType.ReformBook);
                                    break;
                                }
                        }
                        
                        break;
                    }
                case Reward.ItemType.Icon:
                    {
                        result = GetIcon("0000", inItemId.ToString("0000"));
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Fixed Japanese names keyed by item id; unlisted ids get the placeholder text of the
        /// default case.
        /// </summary>
        public string GetItemName(int inItemId)
        {
            string text = "";

            switch (inItemId)
            {
                case (int)ItemCode.Material:
                    {
                        text = "マテリアル";
                        break;
                    }
                case (int)PlayData.IapItem.LimitedBattery:
                    {
                        text = "バッテリー充電器";
                        break;
                    }
                case (int)PlayData.IapItem.LimitedChargerV:
                    {
                        text = "バッテリー充電器V";
                        break;
                    }
                case (int)PlayData.IapItem.LimitedChargerGoldParchase:
                    {
                        text = "バッテリー充電器Gold";
                        break;
                    }
                // 開店権利書
                case (int)ItemCode.OpenAStore:
                    {
                        text = "新規店舗権利書";
                        break;
                    }
                // 改装権利書
                case (int)ItemCode.Reconstruction:
                    {
                        text = "リフォーム依頼書";
                        break;
                    }
                default:
                    {
                        text = "(該当なし)";
                        break;
                    }
            }

            return text;
        }

        /// <summary>
        /// Fixed Japanese descriptions for the same ids as GetItemName, with the same placeholder
        /// default.
        /// </summary>
        public string GetItemDescription(int inItemId)
        {
            string text = "";

            switch (inItemId)
            {
                case (int)ItemCode.Material:
                    {
                        text = "50個消費してバッテリーを100%回復";
                        break;
                    }
                case (int)PlayData.IapItem.LimitedBattery:
                    {
                        text = "最大値の20%分の\nバッテリーをチャージ";
                        break;
                    }
                case (int)PlayData.IapItem.LimitedChargerV:
                    {
                        text = "最大値の50%分の\nバッテリーをチャージ";
                        break;
                    }
                case (int)PlayData.IapItem.LimitedChargerGoldParchase:
                    {
                        text = "最大値まで\nバッテリーをチャージ";
                        break;
                    }
                // 開店権利書
                case (int)ItemCode.OpenAStore:
                    {
                        text = "新規店舗をMAPにオープンします。";
                        break;
                    }
                // 改装権利書
                case (int)ItemCode.Reconstruction:
                    {
                        text = "店舗を拡張します。";
                        break;
                    }
                default:
                    {
                        text = "(該当なし)";
                        break;
                    }
            }

            return text;
        }

        /// <summary>
        /// Master lists come from commontext_project like GetCommonTextAsset, but without its log
        /// line.
        /// </summary>
        public TextAsset GetWordMaster()
        {
            TextAsset text = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");
            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("ms_words");
            }
            return text;
        }

        public TextAsset GetSentenceMaster()
        {
            TextAsset text = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");
            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("ms_sentence");
            }
            return text;
        }

        public TextAsset GetSayItMaster()
        {
            TextAsset text = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");
            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("ms_sayitpack_lineup");
            }
            return text;
        }

        /// <summary>
        /// Loads any commontext_project text by the given name.
        /// </summary>
        public TextAsset GetInteriorMaster(string name)
        {
            TextAsset text = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");
            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>(name);
            }
            return text;
        }

        /// <summary>
        /// Holds whatever SetTermsStrings stored; GetTermsStrings returns it unchanged.
        /// </summary>
        private string isTermStrings = string.Empty;
        public void SetTermsStrings(TextAsset inTextAsset)
        {
            // A null inTextAsset throws NullReferenceException here and leaves the stored text
            // unchanged.
            isTermStrings = inTextAsset.text.Substring(0);
        }
        public string GetTermsStrings()
        {
            return isTermStrings;
        }
        public TextAsset GetTerms()
        {
            // Reads Terms from Resources and does not touch the string stored by SetTermsStrings.
            return Resources.Load<TextAsset>("Terms");
        }

        public TextAsset GetContractCancel(ContractType contractType)
        {
            // e.g. Null_Account loads ContractCancel/ContractCancel_Null_Account; a missing file
            // gives null.
            return Resources.Load<TextAsset>(CONTRACT_CANCEL_PATH + contractType);
        }

        public TextAsset GetSubscriptionCancel(PurchaseCheckType purchaseCheckType)
        {
            return Resources.Load<TextAsset>(PURCHASE_CHECK_DIALOG_ROOT_PATH + purchaseCheckType);
        }

        public TextAsset GetIapDialogText(IapDialogTextType iapDialogTextType)
        {
            return Resources.Load<TextAsset>(IAP_DIALOG_TEXT_ROOT_PATH + iapDialogTextType);
        }

        public TextAsset GetChormeTitleDialogText()
        {
            return Resources.Load<TextAsset>(CHORME_TITLE_DIALOG_TEXT);
        }

        public TextAsset GetWindowsTitleDialogText()
        {
            return Resources.Load<TextAsset>(WINDOWS_TITLE_DIALOG_TEXT);
        }

        public TextAsset GetCopyRightCEFR()
        {
            return AssetBundleManager.Instance.GetAssetBundle("commontext_project").LoadAsset<TextAsset>("CopyRight");
        }
        public TextAsset GetCopyRightJulius()
        {
            return AssetBundleManager.Instance.GetAssetBundle("commontext_project").LoadAsset<TextAsset>("Julius");
        }
        public TextAsset GetCopyRightTOEIC()
        {
            return AssetBundleManager.Instance.GetAssetBundle("commontext_project").LoadAsset<TextAsset>("TOEIC");
        }
        public TextAsset GetCopyRightListLicense(string name)
        {
            return AssetBundleManager.Instance.GetAssetBundle("commontext_project").LoadAsset<TextAsset>(name);
        }

        /// <summary>
        /// on-premises版episode利用規約取得
        /// </summary>
        public TextAsset GetIAPText()
        {
            return AssetBundleManager.Instance.GetAssetBundle("commontext_project").LoadAsset<TextAsset>("IAPText");
        }

        /// <summary>
        /// IAPテキスト存在フラグ
        /// IAPペイロード+付属HDDを想定
        /// </summary>
        /// <returns>The exist IAPText.</returns>
        public bool IsExistIAPText()
        {
            // False when the shared bundle is not available; otherwise reports whether it holds an
            // asset named IAPText, the one GetIAPText loads.
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");

            if (assetBundle == null)
                return false;

            return assetBundle.Contains("IAPText");
        }
        /// <summary>
        /// on-premises版episode注記取得
        /// </summary>
        public TextAsset GetIAPNotes()
        {
            AssetBundleManager.Instance.GetAssetBundle("commontext_project");
            return new TextAsset();
        }

        /// <summary>
        /// on-premises版episode法令条項取得
        /// </summary>
        public TextAsset GetIAPLaw()
        {
            TextAsset text = null;
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");
            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("IAPLaw");
            }
            return text;
        }

        /// <summary>
        /// Shared by GetFactorySeries and the select-list getters, cleared at the start of each.
        /// </summary>
        private StringBuilder assetName = new StringBuilder();

        public Sprite GetFactorySeries(int inImageId)
        {
            Sprite image = null;

            assetName.Length = 0;
            // Pads to four digits: 12 gives 0012, and ids over 9999 keep all their digits, e.g.
            // 12345.
            assetName.AppendFormat("{0:0000}", inImageId);

            // Concatenation calls the builder's ToString, so id 12 opens bundle factoryseries_0012
            // and loads sprite 0012 from it.
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle("factoryseries_" + assetName);
            if (assetBundle != null)
            {
                image = assetBundle.LoadAsset<Sprite>(assetName.ToString());
            }
            return image;
        }

        /// <summary>
        /// Loads atlas quest from selectlist_quest and returns its sprite qu_{id in four digits},
        /// e.g. qu_0012 for 12. The training, minigame, special and common getters below follow the
        /// same steps with their own bundle, atlas and prefix (tr_, mg_, sp_, cmn_).
        /// </summary>
        public Sprite GetSelectListQuest(int inImageId)
        {
            Sprite sprite = null;

            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("selectlist_quest");
            if (assetBundle != null)
            {
                // The cast throws InvalidCastException if the asset is something other than a
                // SpriteAtlas; a missing asset gives null, which the check below turns into a null
                // result.
                SpriteAtlas atlas = (SpriteAtlas)assetBundle.LoadAsset("quest");
                if (atlas != null)
                {
                    assetName.Length = 0;
                    assetName.AppendFormat("qu_{0:0000}", inImageId);

                    sprite = atlas.GetSprite(assetName.ToString());

                    atlas = null;
                }
            }

            return sprite;
        }

        public Sprite GetSelectListTraining(int inImageId)
        {
            Sprite sprite = null;

            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("selectlist_training");
            if (assetBundle != null)
            {
                SpriteAtlas atlas = (SpriteAtlas)assetBundle.LoadAsset("training");
                if (atlas != null)
                {
                    assetName.Length = 0;
                    assetName.AppendFormat("tr_{0:0000}", inImageId);

                    sprite = atlas.GetSprite(assetName.ToString());

                    atlas = null;
                }
            }

            return sprite;
        }

        public Sprite GetSelectListMiniGame(int inImageId)
        {
            Sprite sprite = null;

            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("selectlist_minigame");
            if (assetBundle != null)
            {
                SpriteAtlas atlas = (SpriteAtlas)assetBundle.LoadAsset("minigame");
                if (atlas != null)
                {
                    assetName.Length = 0;
                    assetName.AppendFormat("mg_{0:0000}", inImageId);

                    sprite = atlas.GetSprite(assetName.ToString());

                    atlas = null;
                }
            }

            return sprite;
        }

        public Sprite GetSelectListSpecial(int inImageId)
        {
            Sprite sprite = null;

            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("selectlist_special");
            if (assetBundle != null)
            {
                SpriteAtlas atlas = (SpriteAtlas)assetBundle.LoadAsset("special");
                if (atlas != null)
                {
                    assetName.Length = 0;
                    assetName.AppendFormat("sp_{0:0000}", inImageId);

                    sprite = atlas.GetSprite(assetName.ToString());

                    atlas = null;
                }
            }

            return sprite;
        }

        public Sprite GetSelectListGeneral(int inImageId)
        {
            Sprite sprite = null;

            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("selectlist_common");
            if (assetBundle != null)
            {
                SpriteAtlas atlas = (SpriteAtlas)assetBundle.LoadAsset("common");
                if (atlas != null)
                {
                    assetName.Length = 0;
                    assetName.AppendFormat("cmn_{0:0000}", inImageId);

                    sprite = atlas.GetSprite(assetName.ToString());

                    atlas = null;
                }
            }

            return sprite;
        }

        // プレハブ情報
        //ガチャラインナップ
        public GameObject GetGachaLineupColumn()
        {
            return Resources.Load<GameObject>("Prefabs/000_Common/UI/GachaLineupColumn");
        }

        //コレクション
        public GameObject GetCollectionsColumn()
        {
            return Resources.Load<GameObject>("Prefabs/000_Common/UI/CollectionsColumn");
        }

        /// <summary>
        /// GetVoiceTextData tests only for Man; every other value reads the julie asset.
        /// </summary>
        public enum Gender
        {
            Man = 0,
            Woman,
        }

        /// <summary>
        /// GetScenarioNane and GetScenarioAssetPath switch on every member; a new member needs a
        /// case in both, or general accounts get no prefix and no folder for it.
        /// </summary>
        public enum ScenarioType
        {
            Quest = 0,
            Story,
            Training,
            SpeachTraining,
            RolePlay,
            Special,
        }

        public GameObject GetObject(string name)
        {
            // Loads from Resources under Debug/Prefabs/ and returns a scene instance; a missing
            // prefab makes Instantiate throw.
            return Instantiate(Resources.Load<GameObject>("Debug/Prefabs/" + name));
        }

        /// <summary>
        /// A call with only a name binds to the one-parameter overload above, since C# prefers the
        /// candidate that needs no default arguments. The default Quaternion here is all zeros, not
        /// Quaternion.identity.
        /// </summary>
        public GameObject GetObject(string name, Vector3 vector = new Vector3(), Quaternion quaternion = new Quaternion())
        {
            return Instantiate(Resources.Load<GameObject>("Debug/Prefabs/" + name), vector, quaternion);
        }

        public TextAsset GetPhonemeSendProbability()
        {
            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("commontext_project");

            TextAsset text = null;
            if (assetBundle != null)
            {
                text = assetBundle.LoadAsset<TextAsset>("Phoneme");
            }

            return text;
        }

        public Texture GetHelpTexure(int name)
        {
            // The number is padded to two digits, 3 giving help_img03 loaded from bundle
            // help_help_img03; numbers of 100 or more keep all their digits.
            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("help_help_img" + name.ToString("D2"));
            Object texture = null;
            if (assetBundle != null)
            {
                texture = assetBundle.LoadAsset("help_img" + name.ToString("D2"));
            }

            return (Texture)texture;
        }

        public TextAsset GetFontParam(int paramNum)
        {
            // Loads FontValue_org_{n}, e.g. FontValue_org_2; the bundle is used directly, so a
            // missing one raises NullReferenceException.
            return AssetBundleManager.Instance.GetAssetBundle("commontext_project").LoadAsset<TextAsset>("FontValue_org_" + paramNum);
        }

        /// <summary>
        /// For organization accounts builds org_9_4 for teaching materials id 9 and pack 4, or
        /// org_12_3_4 for organization 12 and affiliation 3; the param, question and voice getters
        /// all open the bundle through here.
        /// </summary>
        public AssetBundle GetAssetBundleWriteWordsContents(int inPackId)
        {
            string name = "";
            if (PlayData.Instance.isOrganization)
            {
                name = "org_";
                if (PlayData.Instance.isTeachingMaterialsID != 0)
                {
                    name += PlayData.Instance.isTeachingMaterialsID + "_" + inPackId;
                }
                else
                {
                    name += PlayData.Instance.isOrganizationID + "_" + PlayData.Instance.isAffiliationID + "_" + inPackId;
                }
            }
            return AssetBundleManager.Instance.GetAssetBundle(name);
        }

        public TextAsset GetWriteWordsContentsParamData(int inPackId)
        {
            TextAsset text = null;
            var assetBundle = GetAssetBundleWriteWordsContents(inPackId);
            // The Unity Object conversion to bool is false for null and for destroyed objects, so
            // both cases return null.
            if (assetBundle)
            {
                text = assetBundle.LoadAsset<TextAsset>("writewords_param.csv");
            }
            return text;
        }

        public TextAsset GetWriteWordsContentsQuestionData(int inPackId)
        {
            var assetBundle = GetAssetBundleWriteWordsContents(inPackId);
            TextAsset text = null;
            if (assetBundle)
            {
                text = assetBundle.LoadAsset<TextAsset>("writewords_question.csv");
            }
            return text;
        }

        public TextAsset GetWriteWordsContentsCorrectionvalue()
        {
            // Fixed bundle lwcmn_correctionvalue holding writewords_correctionvalue; null when the
            // bundle is missing.
            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("lwcmn_correctionvalue");
            TextAsset text = null;
            if (assetBundle)
            {
                text = assetBundle.LoadAsset<TextAsset>("writewords_correctionvalue");
            }
            return text;
        }

        public Texture GetWriteWordsSampleTexture(char c)
        {
            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("lwcmn_judgedata");

            Object texture = null;
            if (assetBundle != null)
            {
                // Upper-case letters use caps_ and everything else small_, so B gives caps_B, b
                // gives small_b and 1 gives small_1.
                string name = (char.IsUpper(c) ? "caps_" : "small_") + c;
                texture = assetBundle.LoadAsset(name);
            }

            return (Texture)texture;
        }

        public GameObject GetWriteWordsSampleAnimation(char c)
        {
            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("lwcmn_sampleanim");

            Object gameObject = null;
            if (assetBundle != null)
            {
                // Same naming with a Stroke_ prefix, e.g. B gives Stroke_caps_B; the loaded object
                // is cast to GameObject.
                string name = "Stroke_" + (char.IsUpper(c) ? "caps_" : "small_") + c;
                gameObject = assetBundle.LoadAsset(name);
            }

            return (GameObject)gameObject;
        }

        public enum VoiceType
        {
            VoiceType_Phonics,
            VoiceType_Alphabet,
        }

        public AudioClip GetWriteWordsSampleVoice(char c, VoiceType voiceType)
        {
            AssetBundle assetBundle = AssetBundleManager.Instance.GetAssetBundle("lwcmn_samplevoice");

            Object audioClip = null;
            // The name is lw_, then p_ for phonics or a_ for alphabet, then the letter's position:
            // C or c is 3, so phonics gives lw_p_3 and alphabet lw_a_3.
            string name = "lw_";

            // アルファベットかフォニックスか
            if (voiceType == VoiceType.VoiceType_Phonics)
            {
                name += "p_";
            }
            else if (voiceType == VoiceType.VoiceType_Alphabet)
            {
                name += "a_";
            }

            // The position is the offset from A for upper case and from a otherwise, plus one;
            // characters outside the letters give other numbers, e.g. 0 gives 48 - 97 + 1 = -48.
            int count = ((int)c) - (char.IsUpper(c) ? ((int)'A') : ((int)'a')) + 1;

            name += count;

            if (assetBundle != null)
            {
                audioClip = assetBundle.LoadAsset(name);
            }
            // Recorded whether or not a bundle was found, under the computed asset name.
            VoiceManager.SetDebugValue(name, audioClip != null);

            return (AudioClip)audioClip;
        }

        /// <summary>
        /// Loads a clip by file name from the pack's write-words bundle and records under that name
        /// whether it was found; a non-AudioClip asset makes the final cast throw
        /// InvalidCastException.
        /// </summary>
        public AudioClip GetWriteWordsVoice(int inPackId, string filename)
        {
            AssetBundle assetBundle = GetAssetBundleWriteWordsContents(inPackId);

            Object audioClip = null;
            if (assetBundle != null)
            {
                audioClip = assetBundle.LoadAsset(filename);
            }
            VoiceManager.SetDebugValue(filename, audioClip != null);

            return (AudioClip)audioClip;
        }
    }
}
