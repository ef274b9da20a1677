/*
 * Loads audio clips from Resources by enum key and plays them as looping BGM or as sound effects
 * on the GameObject carrying the manager. Instance finds a manager in the scene, or adds one to
 * PlayData's GameObject and calls Init, which creates the BGM AudioSource and the empty per-effect
 * source table that the play methods depend on. Clips are loaded once and cached by GetAudioClip.
 * Each effect gets one AudioSource of its own, created on first use and reused afterwards. Volumes
 * come from PlayData's BGM and SE settings, scaled by 0.15.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Project.Common
{
    /// <summary>
    /// サウンド管理クラス
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Values start at 1 and follow declaration order, so inserting a member shifts the numbers
        /// of all later members.
        /// </summary>
        public enum AudioData
        {
            /// <summary>タイトル画面のBGM。</summary>
            Title = 1,
            /// <summary>ホーム画面のBGM。</summary>
            Home,
            /// <summary>ガチャ画面のBGM。</summary>
            Gacha,
            /// <summary>リザルト画面のBGM。</summary>
            Result,
            MiniGame,
            ItemRare,
            ItemNormal,
            ResultPearfect,
            ResultComplete,
            ResultFailed,
            ButtonSelect,
            AutoSelect,
            GachaSE3,
            GachaSE4,
            GachaSE5,
            GachaSE6,
            GachaSE7,
            GachaSE8,
            GachaSE9,
            GachaSE10,
            GachaSE11,
            GachaSE12,
            GachaSE13,
            GachaSE14,
            ResulSE15,
            ResulSE16,
            ResulSE17,
            QuestionCorrect,
            QuestionCorrect_P1,
            QuestionCorrect_P3,
            QuestionIncorrect,
            CatchBall,          // 球持ち上げ時
            BallIn,             // 球入れ時
            ReturnBall,         // 球反映時
            FireworksFire,      // 花火打ち上げ
            FireworksExplosion1,// 花火爆発
            FireworksExplosion2,// 花火爆発
            FireworksExplosion3,// 花火爆発
            FireworksPipe,

            Timeup,

            TouchToStart,

            CatchPlate,
            PlateDrop,
            PlateSlide,
            PlateCollect,

            SentenceBonus,
        }

        /// <summary>
        /// Cache filled by GetAudioClip; a key appears here only after its clip has been requested
        /// once.
        /// </summary>
        public Dictionary<AudioData, AudioClip> audioClips = new Dictionary<AudioData, AudioClip>();
        /// <summary>
        /// Resources paths without extension; each enum member needs an entry, because GetAudioClip
        /// indexes this table directly.
        /// </summary>
        public Dictionary<AudioData, string> audioClipStrings = new Dictionary<AudioData, string>
        {
            { AudioData.Title, "Music/BGM/ENG_BGM01C" },
            { AudioData.Home, "Music/BGM/ENG_BGM02" },
            { AudioData.Gacha, "Music/BGM/ENG_BGM03" },
            { AudioData.Result, "Music/BGM/ENG_BGM04" },
            { AudioData.MiniGame, "Music/BGM/ENG_BGM05" },
            { AudioData.ItemRare, "Music/SE/ENG_JI01" },
            { AudioData.ItemNormal, "Music/SE/ENG_JI02" },
            { AudioData.ResultPearfect, "Music/SE/ENG_JI03" },
            { AudioData.ResultComplete, "Music/SE/ENG_JI04_r1" },
            { AudioData.ResultFailed, "Music/SE/ENG_JI05" },
            { AudioData.ButtonSelect, "Music/SE/ENG_SE01" },
            { AudioData.AutoSelect, "Music/SE/ENG_SE02" },
            { AudioData.GachaSE3, "Music/SE/ENG_SE03" },
            { AudioData.GachaSE4, "Music/SE/ENG_SE04" },
            { AudioData.GachaSE5, "Music/SE/ENG_SE05" },
            { AudioData.GachaSE6, "Music/SE/ENG_SE06" },
            { AudioData.GachaSE7, "Music/SE/ENG_SE07" },
            { AudioData.GachaSE8, "Music/SE/ENG_SE08" },
            { AudioData.GachaSE9, "Music/SE/ENG_SE09" },
            { AudioData.GachaSE10, "Music/SE/ENG_SE10" },
            { AudioData.GachaSE11, "Music/SE/ENG_SE11" },
            { AudioData.GachaSE12, "Music/SE/ENG_SE12" },
            { AudioData.GachaSE13, "Music/SE/ENG_SE13" },
            { AudioData.GachaSE14, "Music/SE/ENG_SE14" },
            { AudioData.ResulSE15, "Music/SE/ENG_SE15" },
            { AudioData.ResulSE16, "Music/SE/ENG_SE16" },
            { AudioData.ResulSE17, "Music/SE/ENG_SE17" },
            { AudioData.QuestionCorrect, "Music/SE/ENG_SE18_r2" },
            { AudioData.QuestionCorrect_P1, "Music/SE/ENG_SE18_r2_p1" },
            { AudioData.QuestionCorrect_P3, "Music/SE/ENG_SE18_r2_p3" },
            { AudioData.QuestionIncorrect, "Music/SE/ENG_SE19_r2" },
            { AudioData.CatchBall, "Music/SE/ENG_SE30" },
            { AudioData.BallIn, "Music/SE/ENG_SE31" },
            { AudioData.ReturnBall, "Music/SE/ENG_SE32" },
            { AudioData.FireworksFire, "Music/SE/ENG_SE33" },
            { AudioData.FireworksExplosion1, "Music/SE/ENG_SE34" },
            { AudioData.FireworksExplosion2, "Music/SE/ENG_SE35" },
            { AudioData.FireworksExplosion3, "Music/SE/ENG_SE36" },
            { AudioData.FireworksPipe, "Music/SE/ENG_SE37" },
            { AudioData.Timeup, "Music/SE/ENG_SE38" },
            { AudioData.TouchToStart, "Music/SE/ENG_SE39" },
            { AudioData.CatchPlate, "Music/SE/ENG_SE40" },
            { AudioData.PlateDrop, "Music/SE/ENG_SE41" },
            { AudioData.PlateSlide, "Music/SE/ENG_SE42" },
            { AudioData.PlateCollect, "Music/SE/ENG_SE43" },
            { AudioData.SentenceBonus, "Music/SE/ENG_SE44" },
        };
        public AudioSource audioSourceBGM;
        /// <summary>
        /// Null until Init runs; holds one AudioSource per effect, so replaying the same effect
        /// reuses its source.
        /// </summary>
        public Dictionary<AudioData, AudioSource> audioSources;

        static SoundManager instance;
        public static SoundManager Instance
        {
            get
            {
                // A manager found in the scene is returned as is; Init is called only for one
                // created here, so a manager placed in the scene needs Init run before its sources
                // are used.
                if(instance == null)
                {
                    instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
                    if (instance == null)
                    {
                        instance = PlayData.Instance.gameObject.AddComponent<SoundManager>();
                        instance.Init();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Adds an AudioListener only when the scene has none, so a second listener is not created.
        /// </summary>
        public void Init()
        {
            //Initialize
            if (FindObjectOfType(typeof(AudioListener)) as AudioListener == null)
            {
                gameObject.AddComponent<AudioListener>();
            }

            audioSourceBGM = gameObject.AddComponent<AudioSource>();
            //Loop
            audioSourceBGM.loop = true;
            //2D settei
            audioSourceBGM.spatialBlend = 0;
            // Keeps the source silent until PlayBGM assigns a clip and starts it.
            audioSourceBGM.playOnAwake = false;

            //SE source generate
            audioSources = new Dictionary<AudioData, AudioSource>();
        }

        /// <summary>
        /// Loads a clip on first request and caches it; a key missing from audioClipStrings throws
        /// KeyNotFoundException, and a path Resources.Load cannot find caches null, so later calls
        /// return null without loading again.
        /// </summary>
        AudioClip GetAudioClip(AudioData data)
        {
            AudioClip audioClip;
            if (audioClips.ContainsKey(data))
            {
                audioClip = audioClips[data];
            }
            else
            {
                audioClip = (AudioClip)Resources.Load(audioClipStrings[data]);
                audioClips.Add(data, audioClip);
            }

            return audioClip;
        }

        /// <summary>
        /// Replaces the current BGM clip and restarts from the beginning; with a VolumeBGM of 4 the
        /// volume is 4 × 0.15 = 0.6.
        /// </summary>
        public void PlayBGM(AudioData data)
        {
            //音楽ファイル名の場所から、取り出し
            audioSourceBGM.clip = GetAudioClip(data);
            //音量
            audioSourceBGM.volume = PlayData.Instance.VolumeBGM * 0.15f;
            //再生
            audioSourceBGM.Play();
        }

        //BGM stopping
        public void StopBGM()
        {
            //再生を止める
            audioSourceBGM.Stop();
        }

        //リアルタイムに音量を変更
        public void BGMVolume()
        {
            // Same scaling as PlayBGM; call after changing VolumeBGM so a playing track picks up
            // the new level without restarting.
            audioSourceBGM.volume = PlayData.Instance.VolumeBGM * 0.15f;
        }

        //source初期化
        public void InitSE(AudioData data)
        {
            // Prepares the effect's source and clip ahead of time without playing; loop and volume
            // are left for PlaySE to set.
            AudioSource audioSoruce;
            if (audioSources.ContainsKey(data))
            {
                audioSoruce = audioSources[data];
            }
            else
            {
                audioSoruce = gameObject.AddComponent<AudioSource>();

                audioSources.Add(data, audioSoruce);
            }

            audioSoruce.clip = GetAudioClip(data);
        }

        ///<summary>
        ///再生したいSE名,音量,ループするかどうか
        ///</summary>
        void PlaySEVoice(AudioData data, float inVolume, bool isLoop = false)
        {
            AudioSource audioSoruce;
            if (audioSources.ContainsKey(data))
            {
                audioSoruce = audioSources[data];
            }
            else
            {
                audioSoruce = gameObject.AddComponent<AudioSource>();
                audioSources.Add(data, audioSoruce);
            }

            // Every setting is reapplied on each call because the source is shared by all plays of
            // this effect, and calling Play again restarts the sound instead of layering a second
            // copy.
            audioSoruce.loop = isLoop;
            audioSoruce.volume = inVolume;
            audioSoruce.spatialBlend = 0;
            audioSoruce.clip = GetAudioClip(data);
            audioSoruce.Play();
        }

        public bool IsPlaying(AudioData data)
        {
            bool isPlay = false;
            // An effect that has never been played or prepared has no source yet, so it reports
            // false.
            if (audioSources.ContainsKey(data))
            {
                isPlay = audioSources[data].isPlaying;
            }

            return isPlay;
        }

        void PlayOneShotSEVoice(AudioData data, float inVolume)
        {
            AudioSource audioSoruce;
            if (audioSources.ContainsKey(data))
            {
                audioSoruce = audioSources[data];
            }
            else
            {
                audioSoruce = gameObject.AddComponent<AudioSource>();
                audioSources.Add(data, audioSoruce);
            }

            // This volume also scales the one shot, since PlayOneShot plays at the source volume
            // times its default scale of 1.
            audioSoruce.volume = inVolume;
            audioSoruce.spatialBlend = 0;
            audioSoruce.clip = GetAudioClip(data);
            // PlayOneShot neither stops earlier sounds on this source nor uses its loop setting,
            // so quick repeated calls overlap.
            audioSoruce.PlayOneShot(GetAudioClip(data));
        }

        //call
        public void PlaySE(AudioData data, bool isLoop = false)
        {
            // With a VolumeSE of 2 the effect plays at 2 × 0.15 = 0.3.
            PlaySEVoice(data, PlayData.Instance.VolumeSE * 0.15f, isLoop);
        }

        //重複音なしバージョン
        public void PlayOneShotSE(AudioData data)
        {
            // Uses the same 0.15 scale as PlaySE but plays through PlayOneShotSEVoice.
            PlayOneShotSEVoice(data, PlayData.Instance.VolumeSE * 0.15f);
        }
    }
}
