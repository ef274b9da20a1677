// Stand-in for the Speech SDK's SpeechSynthesizer: the service can't be had, so the SSML's text is spoken by
// Debian's espeak-ng (language and rate from the SSML) and returned as 24 kHz 16-bit mono RIFF, the format the game asks for.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.CognitiveServices.Speech.Audio;

namespace Microsoft.CognitiveServices.Speech
{
    public class SpeechSynthesizer : IDisposable
    {
        const int OutputRate = 24000; // Riff24Khz16BitMonoPcm
        readonly SpeechConfig config;

        /// <summary>audioConfig null: no speaker output, the audio is only returned.</summary>
        public SpeechSynthesizer(SpeechConfig speechConfig, AudioConfig audioConfig) { config = speechConfig; }

        /// <summary>
        /// The SDK also raises events when synthesis starts, progresses and completes, and at word
        /// boundaries; this stub has only this one.
        /// </summary>
        public event EventHandler<SpeechSynthesisEventArgs> SynthesisCanceled;

        public async Task<SpeechSynthesisResult> SpeakSsmlAsync(string ssml)
        {
            var result = await Synthesize(ssml).ConfigureAwait(false);
            if (result.Reason == ResultReason.Canceled) SynthesisCanceled?.Invoke(this, new SpeechSynthesisEventArgs(result));
            return result;
        }

        public void Dispose() { }

        async Task<SpeechSynthesisResult> Synthesize(string ssml)
        {
            string text, language, rate = null;
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(ssml);
                var root = doc.DocumentElement;
                if (root == null || root.LocalName != "speak") throw new XmlException("the root element is not <speak>");
                // InnerText joins all text nodes, so markup such as break, emphasis or phoneme
                // changes nothing here, whereas the service honours it.
                text = root.InnerText;
                language = root.GetAttribute("xml:lang");
                // The last voice name found sets the language for all the text, and the voice
                // itself is not used; only the first prosody rate counts, and it applies to the
                // whole text, not just its element.
                foreach (XmlElement e in root.GetElementsByTagName("*"))
                {
                    // a voice name such as en-US-JennyNeural starts with its language
                    if (e.LocalName == "voice" && e.GetAttribute("name").Split('-') is { Length: >= 3 } name) language = name[0] + "-" + name[1];
                    if (e.LocalName == "prosody" && rate == null && e.HasAttribute("rate")) rate = e.GetAttribute("rate");
                }
            }
            catch (XmlException e)
            {
                return new SpeechSynthesisResult(CancellationErrorCode.BadRequest, "Invalid SSML: " + e.Message);
            }
            if (string.IsNullOrEmpty(language)) language = config.SpeechSynthesisLanguage ?? "en-US";

            var start = new ProcessStartInfo("espeak-ng")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardInputEncoding = new System.Text.UTF8Encoding(false),
            };
            // The service changes the voice's own rate, while here the factor scales espeak-ng's
            // speed: for example, rate "+50%" gives 1.5, and 175 × 1.5 = 262.5 becomes 262.
            int speed = (int)Math.Clamp(175 * Rate(rate), 80, 450); // espeak-ng's words a minute, 175 by default
            foreach (var a in new[] { "-v", language.ToLowerInvariant(), "-s", speed.ToString(CultureInfo.InvariantCulture), "--stdout" }) start.ArgumentList.Add(a);
            byte[] wav;
            string error;
            try
            {
                using var process = Process.Start(start);
                var output = new MemoryStream();
                var copy = process.StandardOutput.BaseStream.CopyToAsync(output);
                var errors = process.StandardError.ReadToEndAsync();
                await process.StandardInput.WriteAsync(text).ConfigureAwait(false);
                process.StandardInput.Close();
                await Task.WhenAll(copy, errors, process.WaitForExitAsync()).ConfigureAwait(false);
                wav = output.ToArray();
                error = process.ExitCode != 0 ? errors.Result.Trim() + " (exit code " + process.ExitCode + ")" : null;
            }
            catch (Win32Exception e)
            {
                return new SpeechSynthesisResult(CancellationErrorCode.RuntimeError, "espeak-ng could not be started: " + e.Message);
            }
            // espeak-ng speaks mono; its streamed RIFF leaves the data size unfilled, which the WAV reader takes as "to the end"
            if (error != null || !UnityEngine.AudioData.TryReadWav(wav, out float[] pcm, out _, out int sourceRate))
                return new SpeechSynthesisResult(CancellationErrorCode.RuntimeError, "espeak-ng failed: " + (error ?? "no audio"));
            return new SpeechSynthesisResult(Riff(Resample(pcm, sourceRate, OutputRate), OutputRate));
        }

        /// <summary>An SSML prosody rate as a factor: a named rate, a relative percentage, or a factor.</summary>
        static double Rate(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return 1;
            string v = value.Trim().TrimEnd('%');
            switch (v)
            {
                case "x-slow": return 0.5;
                case "slow": return 0.64;
                case "medium": case "default": return 1;
                case "fast": return 1.55;
                case "x-fast": return 2;
            }
            if (!double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return 1;
            return value.Trim().EndsWith("%") ? 1 + d / 100 : d;
        }

        /// <summary>Linear interpolation from one sample rate to another, into 16-bit samples.</summary>
        static short[] Resample(float[] pcm, int from, int to)
        {
            var r = new short[(int)((long)pcm.Length * to / from)];
            for (int i = 0; i < r.Length; i++)
            {
                double x = (double)i * from / to;
                int k = (int)x;
                double f = x - k, b = k + 1 < pcm.Length ? pcm[k + 1] : pcm[k];
                r[i] = (short)Math.Round((pcm[k] * (1 - f) + b * f) * 32768);
            }
            return r;
        }

        static byte[] Riff(short[] pcm, int rate)
        {
            var s = new MemoryStream();
            var w = new BinaryWriter(s);
            w.Write("RIFF"u8); w.Write(36 + pcm.Length * 2); w.Write("WAVE"u8);
            w.Write("fmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write("data"u8); w.Write(pcm.Length * 2);
            foreach (short v in pcm) w.Write(v);
            return s.ToArray();
        }
    }
}
