// Stand-in for the Unity player: the host's part. Runs the game's RuntimeInitializeOnLoadMethod methods, loads a scene, runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StubHost
{
    /// <summary>
    /// Maps scene names to their root start components and turns each command-line option into a
    /// PLAYER_ environment variable. It then loads Assembly-CSharp, runs its
    /// RuntimeInitializeOnLoadMethod methods, and hands the scene to Engine, either to run frames
    /// or only to start. A word that starts with a dash but is not an option, or an option given
    /// last with no value, prints the usage and returns 2. A bare word names the start scene, which
    /// is Boot by default.
    /// </summary>
    public static class Player
    {
        /// <summary>Scene file name (SceneChanger.isSceneName) -> full name of the start component its root holds;
        /// null where the game's code has none. Scenes without a *Start class name their main controller.</summary>
        static readonly Dictionary<string, string> Scenes = new Dictionary<string, string>
        {
            ["Boot"] = "Project.Boot.BootStart",
            ["Title"] = "Project.Title.TitleStart",
            ["OrganizationRegist"] = "Project.OrganizationRegist.OrganizationRegistStart",
            ["OrganizationRegistQR"] = "Project.OrganizationRegist.OrganizationRegistQRStart",
            ["OrganizationRegistList"] = "Project.OrganizationRegist.OrganizationRegistListStart",
            ["OrganizationRegistConf"] = "Project.OrganizationRegist.OrganizationRegistConfStart",
            ["OrganizationRegistTitle"] = "Project.OrganizationRegist.OrganizationRegistTitleStart",
            ["Download"] = "Project.Download.DownloadStart",
            ["Home"] = "Project.Home.HomeManager",
            ["StudyHome"] = "Project.StudyHome.StudyHomeManager",
            ["SubStudyHome"] = "Project.StudyHome.SubStudyHome",
            ["ShopEdit"] = "Project.Home.TestShopEdit",
            ["Gacha"] = "Project.Home.GachaTopButtonController",
            ["Story"] = "Project.Story.StoryManager",
            ["Option"] = "Project.Home.SettingController",
            ["Debug"] = "Project.DebugScene.DebugStart",
            ["JuliusTest"] = "Project.JuliusTest.JuliusTestStart",
            ["JuliusTestSayIt"] = "Project.JuliusTestSayIt.JuliusTestStart",
            ["VoiceTextTest"] = "Project.DebugScene.VoiceTextTestStart",
            ["Live2DAndVoiceText"] = "Live2DTestManager",
            ["Quest"] = "Project.Quest.QuestManager",
            ["SayIt"] = "Project.Training.SayItStart",
            ["SpeachTraining"] = "Project.Training.SpeachTrainingStart",
            ["SpeachTrainingORG"] = "Project.Training.SpeachTrainingStartORG",
            ["MiniLesson"] = "Project.Training.MiniLessonManager",
            ["RolePlay"] = "Project.Training.RolePlayManager",
            ["SolvitraRolePlay"] = "Project.Training.SolvitraRolePlayManager",
            ["Result"] = "Project.Result.ResultStart",
            ["ResultORG"] = "Project.Result.ResultStartORG",
            ["GuildQuest"] = "Project.Quest.GuildQuestManager",
            ["Special"] = "Project.Special.SpecialManager",
            ["PhonicsGame"] = "Project.PhonicsGame.PhonicsGameStart",
            ["SentenceGame"] = "Project.SentenceGame.SentenceGameStart",
            ["LightningGame"] = "Project.LightningGame.LightningGameStart",
            ["WriteWordsGame"] = "Project.WriteWordsGame.WriteWordButtonController",
            ["PortalModal"] = "PortalModalStart",
            ["InputLogin"] = "InputLogin",
            ["GeneralRegistList"] = null,
            ["MaterialAddQR"] = "Project.OrganizationRegist.MaterialAddQR",
            ["AccountManagement"] = "AccountManagementStart",
            ["Communication"] = "Project.Communication.CommunicationStart",
            ["DebugIAP"] = "Project.DebugIAP.DebugIAP",
            ["AdminCommand"] = "AdminCommandManager",
            ["DebugMenu"] = "DebugMenuManager",
            ["DebugMenuTitle"] = "Project.DebugScene.DebugMenuTitleStart",
            ["BrinenexDebug"] = "BrinenexDebugManager",
            ["MessageTest"] = "MessageTestManager",
            ["SpecialTest"] = null,
            ["SpecialSelect"] = "Project.Home.SpecialSelectController",
            ["SayItSelect"] = "TestSayItSelect",
            ["GameDebug"] = "GameDebugManager",
            ["QRCodeTest"] = "QRCodeTest",
            ["AITalk"] = "Project.Common.AITalkMainController",
            ["SolvitraAITalk"] = "Project.Common.SolvitraAITalkMainController",
            ["DebugAzureTTS"] = "DebugAzureTTS",
            ["AccountRegistration"] = null,
            ["AccountSelect"] = null,
            ["InputEntryCord"] = null,
            ["BarcodeLoginReader"] = null,
            ["MaterialList"] = "Solvitra_TeachingMaterialListController",
            ["PlayUseOrganizationNo"] = null,
            ["OrganizationRegistNickName"] = null,
            ["Setting"] = null,
            ["login"] = null,
            ["start"] = null,
            ["webSerch"] = null,
        };

        static readonly (string option, string variable)[] Options =
        {
            ("--frames", "PLAYER_FRAMES"), ("--data", "PLAYER_DATA"), ("--cache", "PLAYER_CACHE"), ("--hosts", "PLAYER_HOSTS"),
            ("--mic", "PLAYER_MIC_WAV"), ("--webcam", "PLAYER_WEBCAM"), ("--julius", "PLAYER_JULIUS_HEARD"),
        };

        public static int Main(string[] args)
        {
            string scene = "Boot";
            for (int i = 0; i < args.Length; i++)
            {
                var opt = Options.FirstOrDefault(o => o.option == args[i]);
                if (opt.option != null && i + 1 < args.Length) Environment.SetEnvironmentVariable(opt.variable, args[++i]);
                else if (args[i].StartsWith("-"))
                {
                    Console.Error.WriteLine("usage: Player [scene] " + string.Join(" ", Options.Select(o => $"[{o.option} value]")));
                    return 2;
                }
                else scene = args[i];
            }
            int frames = Run(scene, Settings.FrameLimit);
            Console.WriteLine($"[Player] {frames} frames run, scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}" + (Engine.QuitRequested ? ", quit" : ""));
            return 0;
        }

        /// <summary>Runs the game as Unity would start it: initialisers, the first scene's load, then frames.</summary>
        static int Run(string scene, int frames) { Prepare(); return Engine.Run(scene, frames); }

        /// <summary>Starts the game as Run does but runs no frame (so nothing quits): a test runs the frames.</summary>
        public static void Start(string scene) { Prepare(); Engine.Start(scene); }

        /// <summary>Fills the scene list and runs the initialisers, which come before the first scene (BeforeSplashScreen).</summary>
        static void Prepare()
        {
            foreach (var s in Scenes) Engine.SceneRoots[s.Key] = s.Value;
            Assembly game = null;
            try { game = Assembly.Load("Assembly-CSharp"); }
            catch (Exception e) { Debug.LogError("The game's assembly is not there: " + e.Message); }
            Engine.Install();
            if (game == null) return;
            Type[] types;
            try { types = game.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            // Methods run in ordinal order of their type's full name, and all of them run before
            // the first scene whatever load type the attribute names; Unity gives no such order.
            var all = types.OrderBy(t => t.FullName, StringComparer.Ordinal)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)));
            foreach (var m in all)
            {
                Debug.Log($"[Player] {m.DeclaringType.Name}.{m.Name} runs (RuntimeInitializeOnLoadMethod)");
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }
}
