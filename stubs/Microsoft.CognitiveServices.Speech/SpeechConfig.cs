// Stand-in for the Speech SDK's SpeechConfig: the service can't be had, so the settings are kept for the local synthesizer.
namespace Microsoft.CognitiveServices.Speech
{
    public enum SpeechSynthesisOutputFormat { Riff24Khz16BitMonoPcm }

    public class SpeechConfig
    {
        SpeechConfig() { }

        /// <summary>The key and region name the service account; no service is called, so they are not kept.</summary>
        public static SpeechConfig FromSubscription(string subscriptionKey, string region) => new SpeechConfig();

        public string SpeechRecognitionLanguage { get; set; }
        public string SpeechSynthesisLanguage { get; set; }
        public string SpeechSynthesisVoiceName { get; set; }

        /// <summary>The one format the game asks for is the one the synthesizer gives.</summary>
        public void SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat format) { }
    }
}
