// Stand-in for the Speech SDK's AudioConfig: where synthesized speech is played; the game passes none (no speaker output).
namespace Microsoft.CognitiveServices.Speech.Audio
{
    public class AudioConfig
    {
        AudioConfig() { }
    }
}
