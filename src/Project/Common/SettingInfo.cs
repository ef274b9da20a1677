/*
 * Holds user settings: billing, dictionary, push notification and microphone flags, plus a
 * character ID.
 */
namespace Project.Common
{
    public class SettingInfo
    {
        public bool isBilling;
        public bool isDict;
        public bool isPushNotification;
        public bool isMicBoost;
        public bool isVoiceRecognition;
        public bool isMicSettingChange;
        public int myCharacterId;
        public bool isWhisper;
    }
}
