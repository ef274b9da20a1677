// Stand-in for UnityEngine.Microphone: one device whose recordings come from the WAV file the player names (silence when unset).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Microphone
    {
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            var samples = new float[Math.Max(0, lengthSec * frequency)];
            string wav = StubHost.Settings.MicrophoneWav;
            if (!string.IsNullOrEmpty(wav) && File.Exists(wav) && AudioData.TryReadWav(File.ReadAllBytes(wav), out var src, out int ch, out int hz))
            {
                // Mixed down to mono and resampled (linearly) to the asked rate.
                int frames = src.Length / ch;
                for (int i = 0; i < samples.Length; i++)
                {
                    double at = (double)i * hz / frequency;
                    int f = (int)at;
                    if (f >= frames) break;
                    float a = 0f, b = 0f;
                    for (int c = 0; c < ch; c++) { a += src[f * ch + c]; b += src[Math.Min(f + 1, frames - 1) * ch + c]; }
                    samples[i] = (float)(a + (b - a) * (at - f)) / ch;
                }
            }
            return new AudioClip("Microphone", samples, 1, frequency);
        }
    }
}
