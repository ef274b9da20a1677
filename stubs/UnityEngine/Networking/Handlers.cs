// Stand-in for UnityEngine.Networking's download and upload handlers: the body is kept as bytes; the audio handler decodes it into a clip.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        byte[] body;
        public byte[] data => body;
        public string text => body == null ? "" : Encoding.UTF8.GetString(body);
        internal void Receive(byte[] bytes) { body = bytes; Complete(); }
        private protected virtual void Complete() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        readonly AudioType type;
        AudioClip clip;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { uri = url; type = audioType; }
        private protected override void Complete()
        {
            clip = AudioData.Decode(data, System.IO.Path.GetFileNameWithoutExtension(uri ?? ""));
            if (clip == null) Debug.LogError($"Unable to decode the {type} audio from {uri}");
        }
        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).clip;
    }

    public class UploadHandler
    {
        internal byte[] data;
        /// <summary>
        /// In Unity, contentType is a public property, and data can be read publicly; here both are
        /// internal fields.
        /// </summary>
        internal string contentType;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
