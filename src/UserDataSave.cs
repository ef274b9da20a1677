/*
 * Keeps up to three saved login accounts as a JSON list under a key tied to the current player.
 * The Instance property finds or creates the single component. Initialization must run before the
 * other methods so that m_dataList is loaded from JsonWord. SaveData, DataDelete, PasswordChange
 * and SessionIdChange edit the list and write it back through JsonWord. JsonWord writes to both
 * PlayerPrefs and the ToolSystem.Platform preference store, and on read falls back to the platform
 * store. m_userData is the selected account.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ToolSystem;
using Project.Common;

/// <summary>
/// JsonUtility cannot serialize a bare List at top level, so the list is wrapped in an object.
/// </summary>
[Serializable]
public class DataWrapper
{
    public List<UserData> userDataList;
}

public class UserDataSave : MonoBehaviour
{
    private static UserDataSave instance;
    [SerializeField] private List<UserData> m_dataList = null;
    /// <summary>
    /// Both SaveData and IsAccountCountMax compare the list size against this limit.
    /// </summary>
    private readonly int m_userDataMax = 3; // 最大登録数
    /// <summary>
    /// Holds the last JSON string read or written through JsonWord.
    /// </summary>
    private string m_jsonWord = ""; // JsonのName

    // 選択したユーザーコードのユーザーデータ
    private UserData m_userData;

    const string SAVE_KEY_ACCOUNT_LIST = "ACCOUNT_LIST";

    /// <summary>
    /// UserDataSaveクラスのインスタンスを取得
    /// </summary>
    public static UserDataSave Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UserDataSave)) as UserDataSave;

                // A new persistent object is created only in play mode. Outside play mode the
                // getter can return null.
                if (instance == null && Application.isPlaying)
                {
                    // シーン上に存在していなかったら自動でオブジェクト生成
                    GameObject obj = new GameObject("UserData");
                    DontDestroyOnLoad(obj);
                    instance = obj.AddComponent<UserDataSave>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// ユーザーデータの作成
    /// </summary>
    public UserData SetUserData(UserData UserData, bool isQR = false)
    {
        // ユーザーデータ生成
        UserData tmpUserData = new UserData()
        {
            UserCode = UserData.UserCode,
            LoginID = UserData.LoginID,
            LoginStatus = UserData.LoginStatus,
            Password = UserData.Password,
            LoginAccountType = UserData.LoginAccountType,
            IsQR = isQR,
            OrganizationCode = UserData.OrganizationCode,
            OrganizationName = UserData.OrganizationName,
            OrganizationID = UserData.OrganizationID,
            SessionId = UserData.SessionId,
            DeviceID = UserData.DeviceID
        };
        // The copy, with IsQR taken from the argument, becomes the selected account. It is not
        // added to m_dataList; SaveData does that.
        m_userData = tmpUserData;

        return tmpUserData;
    }

    /// <summary>
    /// ユーザーデータの取得
    /// </summary>
    public UserData GetUserData()
    {
        // Falls back to index 0, the most recently saved account, because SaveData inserts at the
        // front. This needs m_dataList to be non-null, so Initialization must run first.
        if (m_userData == null && m_dataList.Count > 0)
        {
            m_userData = m_dataList[0];
        }
        return m_userData;
    }

    // =========================================== ローカル処理 =========================================== //

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Initialization()
    {
        // データのロード
        m_dataList = LoadData();
        // データリストがnullの場合は初期化
        if (m_dataList == null)
        {
            // LoadData returns null when the stored JSON yields no wrapper.
            m_dataList = new List<UserData>();
        }
    }

    /// <summary>
    /// データ保存処理
    /// </summary>
    /// <param name="newData">保存するユーザーデータ</param>
    public void SaveData(UserData newData)
    {
        // Nothing is saved when there is no selected account and the list is empty.
        if (GetUserData() == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(newData.UserCode))
        {
            Debug.LogWarning("ユーザーコードがありません");
            return;
        }

        // 既存データの中から新しいデータのIDと一致するものを検索
        UserData existingData = m_dataList.Find(data => data.UserCode == newData.UserCode);

        // The existing entry is moved to the front but keeps its old field values; newData's
        // fields are not copied into it. Example: saving B into [A, B, C] gives [B, A, C].
        if (existingData != null)
        {
            // 既存データを削除
            m_dataList.Remove(existingData);

            // 同じIDのデータが存在する場合、既存データを先頭に移動
            m_dataList.Insert(0, existingData);
        }
        else
        {
            // 同じIDのデータがない場合
            if(m_dataList.Count >= m_userDataMax)
            {
                // データリストがパスワードデータの最大値以上の場合
                Debug.LogWarning("アカウントが" + m_userDataMax + "つあります");
                // When three accounts are already stored, a new user code is rejected and nothing
                // is written.
                return;
            }
            m_dataList.Insert(0, newData);
        }

        // データリストを直列化して文字列に変換
        JsonWord = JsonUtility.ToJson(new DataWrapper { userDataList = m_dataList });
        // 成功
        Debug.Log("データを保存しました");

    }

    /// <summary>
    /// データロード処理
    /// </summary>
    public List<UserData> LoadData()
    {
        // 文字列が空の場合は処理をしない
        if (string.IsNullOrEmpty(JsonWord))
        {
            // An empty or missing store yields an empty list rather than null.
            return new List<UserData>();
        }

        // 逆直列化し、データリストに格納
        DataWrapper obj = JsonUtility.FromJson<DataWrapper>(JsonWord);
        // Returns null if FromJson produced no wrapper object.
        return obj?.userDataList;
    }

    /// <summary>
    /// データリストの取得
    /// </summary>
    public List<UserData> GetUserDataList()
    {
        return m_dataList;
    }


    /// <summary>
    /// Removes the first entry with the given code and rewrites the stored JSON. An unknown code
    /// only logs a warning.
    /// </summary>
    public void DataDelete(string userCode)
    {
        var dataToRemove = m_dataList.Find(data => data.UserCode == userCode);
        if (dataToRemove != null)
        {
            m_dataList.Remove(dataToRemove);

            // 最新のデータリストを反映するために再度保存
            JsonWord = JsonUtility.ToJson(new DataWrapper { userDataList = m_dataList });
            Debug.Log($"ID {userCode} のデータを削除しました");
        }
        else
        {
            Debug.LogWarning($"ID {userCode} に該当するデータが見つかりません");
        }
    }

    /// <summary>
    /// ユーザーデータの上限値チェック
    /// </summary>
    /// <returns>ユーザーデータの上限値フラグ（true：上限値、false：上限値超えていない）</returns>
    public bool IsAccountCountMax()
    {
        // Returns true once the list holds three or more entries.
        if (m_dataList.Count >= m_userDataMax)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ユーザーデータの有無チェック
    /// </summary>
    /// <returns>ユーザーデータなしフラグ（true：データなし、false：データあり）</returns>
    public bool IsAccountCountNone()
    {
        // Returns true only for an empty list.
        if (m_dataList.Count <= 0)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Json
    /// </summary>
    public string JsonWord
    {
        get
        {
            // The key is prefixed with PlayData.Instance.GetKeyData(), so each value of that
            // prefix has its own account list.
            string saveKey = PlayData.Instance.GetKeyData() + SAVE_KEY_ACCOUNT_LIST;
            m_jsonWord = PlayerPrefs.GetString(saveKey, "");
            // When PlayerPrefs has no value but the platform store does, that value is copied into
            // PlayerPrefs so the next read finds it there.
            if (string.IsNullOrEmpty(m_jsonWord) && ToolSystem.Platform.HasPreference(saveKey))
            {
                m_jsonWord = ToolSystem.Platform.LoadPreference(saveKey);
                PlayerPrefs.SetString(saveKey, m_jsonWord);
            }
            return m_jsonWord;
        }
        set
        {
            string saveKey = PlayData.Instance.GetKeyData() + SAVE_KEY_ACCOUNT_LIST;
            // Writes the same value to both stores so the two stay in step.
            ToolSystem.Platform.SavePreference(saveKey, value);
            PlayerPrefs.SetString(saveKey, value);
            m_jsonWord = value;
        }
    }

    // =========================================== ローカル処理に時系列同期対応 =========================================== //

    public void PasswordChange(string userCode)
    {
        // リストの取得
        List<UserData> tmpDataList = GetUserDataList();

        // リストにデータがない場合はスルー
        if (tmpDataList.Count <= 0)
        {
            return;
        }

        // tmpDataList is the same list object as m_dataList, so the loop bound matches. Only the
        // first matching entry is updated, but the whole list is saved even when nothing matched.
        for (int i = 0; i < m_dataList.Count; i++)
        {
            if (userCode == tmpDataList[i].UserCode)
            {
                tmpDataList[i].Password = PlayData.Instance.SaveAccountPW;
                break;
            }
        }

        // データリストを直列化して文字列に変換
        JsonWord = JsonUtility.ToJson(new DataWrapper { userDataList = m_dataList });
        // 成功
        Debug.Log("PWを保存しました");
    }

    public void SessionIdChange(string userCode)
    {
        // リストの取得
        List<UserData> tmpDataList = GetUserDataList();

        // リストにデータがない場合はスルー
        if (tmpDataList.Count <= 0)
        {
            return;
        }

        // Follows the same pattern as PasswordChange, copying PlayData.Instance.SessionId into the
        // first entry with the matching code.
        for (int i = 0; i < m_dataList.Count; i++)
        {
            if (userCode == tmpDataList[i].UserCode)
            {
                tmpDataList[i].SessionId = PlayData.Instance.SessionId;
                break;
            }
        }

        // データリストを直列化して文字列に変換
        JsonWord = JsonUtility.ToJson(new DataWrapper { userDataList = m_dataList });
        // 成功
        Debug.Log("SessionIdを保存しました");
    }

    /// <summary>
    /// ゲストアカウントの存在チェック
    /// </summary>
    /// <returns></returns>
    public bool IsGuestAccountCheck()
    {
        PlayData playData = PlayData.Instance;

        if (playData == null)
        {
            return false;
        }

        // PlayDataに格納されてるアカウントがゲストかチェック
        if (playData.IsLoginAccountType == PlayData.LoginAccountType.None.ToString() && !string.IsNullOrEmpty(playData.UserCode))
        {
            return true;
        }

        // DataListにあるゲストアカウントをチェック
        if (m_dataList.Find(data => data.LoginAccountType == PlayData.LoginAccountType.None.ToString()) != null)
        {
            return true;
        }

        return false;
    }
}
