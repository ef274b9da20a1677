// Stand-in for the Speech SDK's AudioDataStream: the result's audio (a RIFF file), read in order or saved whole.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.CognitiveServices.Speech
{
    public class AudioDataStream
    {
        readonly byte[] data;
        int position;

        AudioDataStream(byte[] data) { this.data = data; }

        public static AudioDataStream FromResult(SpeechSynthesisResult result) => new AudioDataStream(result.Audio);

        /// <summary>Copies the next bytes into buffer; 0 at the end.</summary>
        public uint ReadData(byte[] buffer)
        {
            int n = Math.Min(buffer.Length, data.Length - position);
            Array.Copy(data, position, buffer, 0, n);
            position += n;
            return (uint)n;
        }

        /// <summary>Saves all of the audio, wherever reading stands.</summary>
        public Task SaveToWaveFileAsync(string fileName) => File.WriteAllBytesAsync(fileName, data);
    }
}
