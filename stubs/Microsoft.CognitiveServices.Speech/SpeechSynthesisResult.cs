// Stand-in for the Speech SDK's synthesis result, its reasons and cancellation details.
using System;

namespace Microsoft.CognitiveServices.Speech
{
    /// <summary>
    /// Only some of the SDK's enum members are declared here, so numeric casts need not match the
    /// SDK's values.
    /// </summary>
    public enum ResultReason { SynthesizingAudioCompleted, Canceled }
    public enum CancellationReason { Error }
    public enum CancellationErrorCode { BadRequest, RuntimeError }

    public class SpeechSynthesisResult : IDisposable
    {
        internal readonly byte[] Audio;
        internal readonly CancellationErrorCode ErrorCode;
        internal readonly string ErrorDetails;

        internal SpeechSynthesisResult(byte[] audio) { Reason = ResultReason.SynthesizingAudioCompleted; Audio = audio; }

        internal SpeechSynthesisResult(CancellationErrorCode code, string details)
        {
            Reason = ResultReason.Canceled;
            Audio = Array.Empty<byte>();
            ErrorCode = code;
            ErrorDetails = details;
        }

        public ResultReason Reason { get; }

        /// <summary>
        /// Nothing to release here, unlike the SDK's result.
        /// </summary>
        public void Dispose() { }
    }

    public class SpeechSynthesisEventArgs : EventArgs
    {
        internal SpeechSynthesisEventArgs(SpeechSynthesisResult result) { Result = result; }
        public SpeechSynthesisResult Result { get; }
    }

    public class SpeechSynthesisCancellationDetails
    {
        SpeechSynthesisCancellationDetails() { }

        public static SpeechSynthesisCancellationDetails FromResult(SpeechSynthesisResult result) => new SpeechSynthesisCancellationDetails
        {
            Reason = CancellationReason.Error,
            ErrorCode = result.ErrorCode,
            ErrorDetails = result.ErrorDetails,
        };

        public CancellationReason Reason { get; private set; }
        public CancellationErrorCode ErrorCode { get; private set; }
        public string ErrorDetails { get; private set; }
    }
}
