/// <summary>
/// Synthesis settings that CreateVoiceFile parses from JSON and forwards unchanged.
/// </summary>
public class VoiceInfo
{
    public int voiceActor;
    public int pitch = -1;
    public int speed = -1;
    public int volume = -1;
    public int pause = -1;
}
