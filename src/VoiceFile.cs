using System;

//ファイル情報格納
public class VoiceFile {
    public string filePath; //ファイルパス
    public float playTime; //ファイルの再生にかかる時間(秒)
    /// <summary>
    /// Set only for generated files; clips from an AssetBundle keep the default value.
    /// </summary>
    public DateTime createTime; //ファイルの作成時刻
}
