// Stand-in for UnityEngine.AudioClip: PCM samples kept as floats, decoded from WAV data.
using System;

namespace UnityEngine
{
    /// <summary>
    /// TryReadWav walks the RIFF chunks and reads the fmt chunk. It then turns the first data chunk
    /// after it into interleaved floats, with integer samples scaled into -1 to 1 and 8-bit ones
    /// unsigned around 128. Only integer PCM or float formats succeed, so Decode returns null for
    /// any other data, an MPEG file included.
    /// </summary>
    public sealed class AudioClip : Object
    {
        float[] data = Array.Empty<float>();   // interleaved
        int sampleCount, channelCount = 1, rate = 44100;

        AudioClip() { }

        internal AudioClip(string name, float[] samples, int channels, int frequency)
        {
            this.name = name ?? "";
            data = samples;
            channelCount = channels;
            rate = frequency;
            sampleCount = samples.Length / channels;
        }

        public float length => rate > 0 ? (float)sampleCount / rate : 0f;
    }

    public enum AudioType { MPEG = 13, WAV = 20 }

    /// <summary>Reads RIFF WAV data (PCM 8/16/24/32-bit or 32-bit float).</summary>
    static class AudioData
    {
        internal static bool TryReadWav(byte[] b, out float[] samples, out int channels, out int frequency)
        {
            samples = null; channels = 0; frequency = 0;
            if (b == null || b.Length < 12 || b[0] != 'R' || b[1] != 'I' || b[2] != 'F' || b[3] != 'F' || b[8] != 'W' || b[9] != 'A' || b[10] != 'V' || b[11] != 'E') return false;
            int format = 0, bits = 0, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToUInt16(b, body);
                    channels = BitConverter.ToUInt16(b, body + 2);
                    frequency = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToUInt16(b, body + 14);
                    if (format == 0xFFFE && size >= 26) format = BitConverter.ToUInt16(b, body + 24);   // WAVE_FORMAT_EXTENSIBLE
                }
                else if (id == "data" && channels > 0)
                {
                    int bytes = bits / 8, count = Math.Min(size < 0 ? int.MaxValue : size, b.Length - body) / bytes;
                    samples = new float[count - count % channels];
                    for (int i = 0; i < samples.Length; i++)
                    {
                        int p = body + i * bytes;
                        samples[i] = format == 3 && bits == 32 ? BitConverter.ToSingle(b, p)
                            : bits == 8 ? (b[p] - 128) / 128f
                            : bits == 16 ? BitConverter.ToInt16(b, p) / 32768f
                            : bits == 24 ? ((b[p] | b[p + 1] << 8 | (sbyte)b[p + 2] << 16)) / 8388608f
                            : BitConverter.ToInt32(b, p) / 2147483648f;
                    }
                    return format == 1 || format == 3;
                }
                pos = body + size + (size & 1);
            }
            return false;
        }

        internal static AudioClip Decode(byte[] bytes, string name) =>
            TryReadWav(bytes, out var s, out int ch, out int hz) ? new AudioClip(name, s, ch, hz) : null;
    }
}
