/*
 * Writes 16-bit mono PCM samples to a WAV file at 16000 Hz on a background task. CreateWave first
 * reserves a 44-byte header of zeros and writes the sample bytes after it. It then seeks back to
 * fill in the RIFF header, because the header needs the final file length. Save returns as soon as
 * the task is started, so the file may be missing or incomplete when it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Project.Common
{
    /// <summary> 非同期wavファイル保存 </summary>
    public static class WaveFileAsync
    {
        /// <summary>
        /// Size of the PCM WAV header that WriteHeader fills; CreateEmpty reserves exactly this
        /// many bytes, so the samples start at offset 44.
        /// </summary>
        private const int HEADER_SIZE = 44;  // ヘッダーのサイズ

        /// <summary>
        /// 非同期でwavを作る。保存できるまで1秒くらいかかる。
        /// 進行状況の把握と、完了時にやりたいことを設定できる
        /// </summary>
        /// <param name="filepath">ファイルパス</param>
        /// <param name="samples">サンプル配列</param>
        /// <param name="callback">完了時に実行</param>
        public static void Save(string filepath, List<Int16> samples, AsyncCallback callback)
        {
            FileWriteDelegate fileWrite = () =>
            {
                CreateWave(filepath, samples);
            };
            // CreateWave runs on a worker thread; the callback, if any, gets the finished task as
            // its IAsyncResult. The caller's samples list is captured, so it should not be changed
            // until the write finishes.
            System.Threading.Tasks.Task.Run(() => fileWrite()).ContinueWith(t => callback?.Invoke(t));
        }

        /// <summary>
        /// ファイルを作る
        /// </summary>
        /// <param name="filepath">ファイルパス</param>
        /// <param name="samples">サンプル配列</param>
        private static void CreateWave(string filepath, List<Int16> samples)
        {
            // The header is written last because it reads the stream length. The stream is closed
            // only when the using block ends, after the header is in place.
            using (var fileStream = CreateEmpty(filepath))
            {
                ConvertAndWrite(fileStream, samples);
                WriteHeader(fileStream, samples.Count);
            }
        }

        /// <summary>
        /// 空のプレースホルダーを持つファイル作成
        /// </summary>
        private static FileStream CreateEmpty(string filepath)
        {
            var fileStream = new FileStream(filepath, FileMode.Create);
            byte emptyByte = new byte();

            for (int i = 0; i < HEADER_SIZE; i++)
            {
                fileStream.WriteByte(emptyByte);
            }

            return fileStream;
        }

        /// <summary>
        /// サンプルを変換して書き込み
        /// </summary>
        /// <param name="fileStream">ファイル情報</param>
        private static void ConvertAndWrite(FileStream fileStream, List<Int16> samples)
        {
            var intValues = new Int16[samples.Count];
            var byteValues = new Byte[samples.Count * 2];

            for (int i = 0; i < samples.Count; i++)
            {
                intValues[i] = samples[i];
                // BitConverter gives bytes in the machine's order, which is little-endian on
                // common platforms, the order RIFF uses. Sample i fills bytes 2i and 2i+1.
                BitConverter.GetBytes(intValues[i]).CopyTo(byteValues, i * 2);
            }

            fileStream.Write(byteValues, 0, byteValues.Length);
        }

        /// <summary>
        /// ヘッダー書き込み。先頭に入れる。
        /// http://stackoverflow.com/a/329025
        /// </summary>
        /// <param name="fileStream">ファイル情報</param>
        /// <param name="samples">サンプル数</param>
        private static void WriteHeader(FileStream fileStream, int samples)
        {
            int hz = 16000;   // 標準16000
            int channels = 1; // パソコンばあい、1

            fileStream.Seek(0, SeekOrigin.Begin);

            Byte[] RIFF = System.Text.Encoding.UTF8.GetBytes("RIFF");
            fileStream.Write(RIFF, 0, 4);

            // The RIFF size is the file length minus the 8 bytes of the RIFF id and this field.
            // Example: 16000 samples make a 32044-byte file, so this field is 32036 and the data
            // size at the end is 32000.
            Byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
            fileStream.Write(chunkSize, 0, 4);

            Byte[] WAVE = System.Text.Encoding.UTF8.GetBytes("WAVE");
            fileStream.Write(WAVE, 0, 4);

            Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
            fileStream.Write(fmt, 0, 4);

            Byte[] subChunk1 = BitConverter.GetBytes(16);
            fileStream.Write(subChunk1, 0, 4);

            UInt16 one = 1;

            Byte[] audioFormat = BitConverter.GetBytes(one);
            fileStream.Write(audioFormat, 0, 2);

            // GetBytes on an int gives four bytes; only the first two are written, and on a
            // little-endian machine those hold the value.
            Byte[] numChannels = BitConverter.GetBytes(channels);
            fileStream.Write(numChannels, 0, 2);

            Byte[] sampleRate = BitConverter.GetBytes(hz);
            fileStream.Write(sampleRate, 0, 4);

            // Bytes per second, here 16000 x 1 x 2 = 32000; blockAlign below is the 2 bytes of one
            // mono 16-bit frame.
            Byte[] byteRate = BitConverter.GetBytes(hz * channels * 2);
            fileStream.Write(byteRate, 0, 4);

            UInt16 blockAlign = (ushort)(channels * 2);
            fileStream.Write(BitConverter.GetBytes(blockAlign), 0, 2);

            Byte[] bitsPerSample = BitConverter.GetBytes((ushort)16);
            fileStream.Write(bitsPerSample, 0, 2);

            Byte[] datastring = System.Text.Encoding.UTF8.GetBytes("data");
            fileStream.Write(datastring, 0, 4);

            Byte[] subChunks2 = BitConverter.GetBytes(samples * channels * 2);
            fileStream.Write(subChunks2, 0, 4);
        }

        private delegate void FileWriteDelegate();
    }
}
