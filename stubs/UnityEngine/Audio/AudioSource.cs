// Stand-in for UnityEngine.AudioSource and AudioListener: nothing is heard; a playing clip takes its length in (unscaled) time.
namespace UnityEngine
{
    /// <summary>
    /// PlayOneShot ignores volumeScale, unlike Unity. isPlaying holds for one clip length after
    /// Play, endlessly with loop, or until the latest one-shot ends.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool Loop;
        [SerializeField] float m_Volume = 1f;
        float playStart, oneShotEnd;
        bool playing;

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool loop { get => Loop; set => Loop = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float spatialBlend { get; set; }

        static float Now => Time.unscaledTime;

        public bool isPlaying =>
            (playing && m_audioClip != null && (Loop || Now - playStart < m_audioClip.length)) || Now < oneShotEnd;

        public void Play() { playing = true; playStart = Now; }
        public void Stop() { playing = false; oneShotEnd = 0f; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Now + clip.length);
        }

        void OnEnable() { if (m_PlayOnAwake && m_audioClip != null) Play(); }
        void OnDisable() => Stop();
    }

    public class AudioListener : Behaviour { }
}
