/*
 * Drives the game's network code against LocalServer, a local HTTP server whose Map call routes a
 * host name to it, so each test checks both the request the code sends and how the code handles
 * the reply. Each test calls TestHost.Start first. It then runs Unity coroutines through Done or
 * UniTask results through Await, and both keep calling TestHost.Until until the work completes.
 * Shared singletons such as PlayData, WebApiManager, AssetBundleManager and DataManager hold state
 * between calls, so each test first sets the user id, login response or bundle list it relies on.
 * TempCache gives each test its own cache path, and SignedInWithAiKeys seeds encrypted keys along
 * with a cached bundle that holds the AES key to open them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Project.Common;
using Project.Home;
using UnityEngine;
using Xunit;

/// <summary>The game's HTTP jobs against a local server mapped to the host name the code uses.</summary>
public class NetworkTests
{
    const string ApiHost = "api.learning-service.example"; // the Production server, the default connection type

    /// <summary>
    /// Creates a new GameObject named after the component type and adds the component to it, so
    /// MonoBehaviour code has a host to run coroutines on.
    /// </summary>
    static T Make<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

    /// <summary>
    /// Starts the routine on the host inside Wrap, so a flag flips once the routine ends, then
    /// returns what TestHost.Until reports; a false result means the routine had not finished while
    /// Until waited.
    /// </summary>
    static bool Done(IEnumerator routine, MonoBehaviour host)
    {
        bool done = false;
        host.StartCoroutine(Wrap(routine, () => done = true));
        return TestHost.Until(() => done);
    }

    /// <summary>
    /// Yielding the routine runs it as a nested coroutine, so done is called only after the routine
    /// and everything it yields have completed.
    /// </summary>
    static IEnumerator Wrap(IEnumerator routine, Action done) { yield return routine; done(); }

    [Fact]
    public void FriendListReachesTheServerSignedAndComesBackParsed()
    {
        TestHost.Start();
        // FriendList reads this one JSON array by position: a status, paging and count values, the
        // friend, pickup and activity lists, then the user code.
        using var server = new LocalServer(r => (200,
            "[0,3,2,1,50,[[7,4502,\"Ann\",12]],[[\"e9\",1203,\"Bob\",3]],[[5,null,\"hi\",1700000000,1,4]],\"U-1\"]")).Map(ApiHost);
        // The user id set here is expected back in the uid header of the request.
        PlayData.Instance.UserID = 42;
        var friends = Make<FriendApiData>();

        Assert.True(Done(friends.FriendList(true), friends));

        var req = server.Requests.Single();
        Assert.Equal("POST", req.Method);
        Assert.Equal("/api/friend/list", req.Path);
        Assert.Equal("42", req.Headers["X-Valtavo-Uid"]);
        // An empty-array body with counter 0 shows that the first request is sent before reqCnt
        // goes up.
        Assert.Equal(("[]", "0"), (req.Body, req.Headers["X-Valtavo-Reqcnt"]));
        // The signature is BLAKE2b-128 in lower-case hex of the body followed by the counter: of "[]0".
        Assert.Equal("de6f745b39229ef1a05ddc45b151cbcc", req.Headers["X-Valtavo-Reqsig"]);
        Assert.True(friends.isSuccess);
        Assert.Equal((2, 3, 1, 50), (friends.isPageNo, friends.isMaxPageNo, friends.friendNum, friends.friendMax));
        var ann = friends.friendListData.Single();
        // The reply's 4502 is expected back split into icon id 4500 and icon number 2.
        Assert.Equal((7, 4500, 2, "Ann", 12), (ann.friendUserId, ann.userIconId, ann.userIconNum, ann.nickName, ann.level));
        Assert.Equal("e9", friends.picupFriendListData.Single().encUserId);
        // The activity row's null is expected to stay a null nickname rather than become an empty
        // string.
        Assert.Null(friends.activityListData.Single().nickName);
        Assert.Equal("U-1", friends.userCode);
        // One answered request leaves the counter at 1.
        Assert.Equal(1, WebApiManager.Instance.reqCnt);
    }

    [Fact]
    public void AServerErrorCodeReachesTheCallersErrorHandlerWithItsBehaviour()
    {
        TestHost.Start();
        // Replies are served in order: the first goes to ExistFriendCode and the other three to
        // FriendInput; the last is a JSON object, not an array.
        string[] replies = { "[-30002,\"No such code\"]", "[-101,\"Not signed in\"]", "[-10000,\"NG word\"]", "{}" };
        int n = 0;
        // replies[n++] would throw past the fourth request, so the test relies on exactly four
        // calls.
        using var server = new LocalServer(r => (200, replies[n++])).Map(ApiHost);
        var friends = Make<FriendApiData>();

        Assert.True(Done(friends.ExistFriendCode("ZZZ"), friends));
        // ExistFriendCode reports the server error on its own fields rather than through an error
        // callback.
        Assert.False(friends.isSuccess);
        Assert.Equal("No such code", friends.errorMessage);

        var errors = new List<WebApiManager.Error>();
        // Starts at 1 because the first reply was already used by ExistFriendCode.
        for (int i = 1; i < replies.Length; i++)
            Assert.True(Done(WebApiManager.Instance.FriendInput("ZZZ", null, errors.Add), friends));
        // The last digit of the code picks what the client does; a reply that is no array is an unknown error.
        Assert.Equal(new[] { ("-101", WebApiManager.Error.ClientBehavior.Title), ("-10000", WebApiManager.Error.ClientBehavior.ErrorDialog), ("ERROR_UNKNOWN", WebApiManager.Error.ClientBehavior.Title) },
            errors.Select(e => (e.errorCode, e.isClientBehavior)));
        Assert.Equal(4, WebApiManager.Instance.reqCnt); // every answered request counts
    }

    [Fact]
    public void AnHttpErrorOrARefusedConnectionTakesTheErrorPathAndTheCallerStillHearsBack()
    {
        TestHost.Start();
        // Every request gets HTTP 500 with the body "down".
        using var server = new LocalServer(r => (500, "down")).Map(ApiHost);
        var host = Make<FriendApiData>();
        WebApiManager.Error error = null;
        bool answered = false;
        // The success callback is still called, with both arguments null, next to the error
        // callback.
        Assert.True(Done(WebApiManager.Instance.SettingLoad((res, con) => { answered = res == null && con == null; }, e => error = e), host));
        Assert.True(answered);
        // For an HTTP failure the error code is the status as text, the message is the body and
        // failureApi is the full URL.
        Assert.Equal(("500", "down", "https://" + ApiHost + "/api/setting/load"), (error.errorCode, error.errorMessage, error.failureApi));
        // A failed HTTP request leaves reqCnt at 0, unlike the server error codes of the test
        // above, which still count.
        Assert.Equal(0, WebApiManager.Instance.reqCnt);
        // The withdrawal notice's caller hears back too (it goes on to Title).
        answered = false;
        Assert.True(Done(WebApiManager.Instance.OrganizationDeleteNotify("ORG", "L-1", 1, 1, "", (res, con) => answered = res == null, e => error = e), host));
        Assert.True(answered);

        server.Dispose(); // nothing listens on the port any more
        // The success callback is null here; only the error callback is observed.
        Assert.True(Done(WebApiManager.Instance.SettingLoad(null, e => error = e), host));
        // With nothing listening, the code reports error code "0" with the transport's message.
        Assert.Equal(("0", "Cannot connect to destination host"), (error.errorCode, error.errorMessage));
    }

    [Fact]
    public void ChatGPTConnectionSendsTheTalkAndReturnsTheReply()
    {
        TestHost.Start();
        // Disposed after the server, which restores the previous cache path and deletes the
        // folder.
        using var cache = new TempCache();
        // Seeds the encrypted key and the cached AES key asset under this name, so the connection
        // can decrypt "sk-test" for the Authorization header.
        SignedInWithAiKeys("azure_chatgpt_key_aes");
        using var server = new LocalServer(r => (200,
            "{\"choices\":[{\"index\":0,\"message\":{\"role\":\"assistant\",\"content\":\"I like tea. Do you?\"}}]}")).Map("assistant-openai.example");
        // Arguments as used here: the first prompt, the second prompt, the question checked for in
        // replies, a logit bias map, a max_count of 2 and a temperature of 0.5.
        var chat = new ChatGPTConnection("You are a guide.", "Wrap up.", "Do you?", new Dictionary<int, int> { { 1234, -100 } }, 2, 0.5f);

        var reply = Await(chat.RequestAsync("Hi"));

        var req = server.Requests.Single();
        Assert.Equal("/openai/deployments/study-assist-gpt-4.1-mini/chat/completions?api-version=2025-01-01-preview", req.Path);
        Assert.Equal("Bearer sk-test", req.Headers["Authorization"]);
        Assert.Contains("{\"role\":\"user\",\"content\":\"Hi\"}", req.Body);
        // This is the first of two allowed requests, so the reply comes back unchanged and
        // unflagged even though it ends in the check question.
        Assert.Equal(("I like tea. Do you?", false), (reply.text, reply.isCheck));
        // The reply held the last question: the second prompt leads the next request, which is the last of max_count.
        reply = Await(chat.RequestAsync("Yes?"));
        Assert.StartsWith("{\"model\":\"study-assist-gpt-4.1-mini\",\"messages\":[{\"role\":\"system\",\"content\":\"Wrap up.\"}", server.Requests[1].Body);
        // The logit bias goes with the second prompt only.
        Assert.EndsWith(",\"temperature\":0.5,\"logit_bias\":{\"1234\":-100}}", server.Requests[1].Body);
        // req is the first request, so this confirms the first body carried no bias.
        Assert.DoesNotContain("logit_bias", req.Body);
        // On the last request the check question in the reply is replaced by a closing sentence
        // and isCheck is set.
        Assert.Equal(("I like tea. Thank you for chatting with me!", true), (reply.text, reply.isCheck));
    }

    [Fact]
    public void ChatGPTConnectionRetriesFailuresAndAnswersAContentFilterWithoutRetrying()
    {
        TestHost.Start();
        using var cache = new TempCache();
        SignedInWithAiKeys("azure_chatgpt_key_aes");
        bool filter = false;
        // Flipping the flag switches every reply from a 500 to a 400 content_filter error.
        using var server = new LocalServer(r => filter ? (400, "{\"error\":{\"code\":\"content_filter\"}}") : (500, "busy")).Map("assistant-openai.example");
        var chat = new ChatGPTConnection("You are a guide.", "Wrap up.", "Bye?", null, 5, 0.5f);

        // Kept as an awaiter rather than passed to Await, so its exception can be asserted once it
        // completes.
        var failed = chat.RequestAsync("Hi").GetAwaiter();
        TestHost.Until(() => failed.IsCompleted);
        // Once every try has failed, the task faults instead of returning a reply.
        Assert.ThrowsAny<Exception>(() => failed.GetResult());
        Assert.Equal(3, server.Requests.Count); // the first try and MAX_RETRIES more

        filter = true;
        var reply = Await(new ChatGPTConnection("You are a guide.", "Wrap up.", "Bye?", null, 5, 0.5f).RequestAsync("Bad word"));
        // The count goes from 3 to 4, so the content filter error got one request and no retry.
        Assert.Equal(4, server.Requests.Count);
        Assert.Equal(("", false), (reply.text, reply.isCheck)); // no error messages are configured
    }

    [Fact]
    public void WhisperConnectionPostsTheRecordingAndReturnsTheTranscript()
    {
        TestHost.Start();
        using var cache = new TempCache();
        SignedInWithAiKeys("azure_transcription_key_aes");
        using var server = new LocalServer(r => (200, "{\"text\":\"I like apples.\"}")).Map("transcribe.example");
        string wav = Path.Combine(cache.Path, "answer.wav");
        // These bytes reappear unchanged as the file part of the multipart body checked below.
        File.WriteAllBytes(wav, new byte[] { 82, 73, 70, 70 });

        string text = Await(new WhisperConnection().RequestAsync("https://transcribe.example/openai/audio/transcriptions", wav,
            new List<string> { "I like _NAME_ apples.", "I like pears." }));

        // The returned transcript is the reply's text field.
        Assert.Equal("I like apples.", text);
        var req = server.Requests.Single();
        Assert.Equal("Bearer sk-test", req.Headers["Authorization"]);
        Assert.StartsWith("multipart/form-data; boundary=", req.Headers["Content-Type"]);
        Assert.Contains("filename=\"answer.wav\"\r\n\r\nRIFF\r\n", req.Body);
        // The choices go in as the prompt, the first _..._ span cut from each.
        Assert.Contains("name=\"prompt\"\r\n\r\nI like  apples. I like pears.\r\n", req.Body);
    }

    [Fact]
    public void WhisperConnectionGivesEveryRequestItsThreeTries()
    {
        TestHost.Start();
        using var cache = new TempCache();
        SignedInWithAiKeys("azure_transcription_key_aes");
        int calls = 0;
        // Every third call succeeds: calls 1 and 2 get 503, call 3 gets 200, then calls 4 and 5
        // fail and call 6 succeeds.
        using var server = new LocalServer(r => ++calls % 3 == 0 ? (200, "{\"text\":\"Yes.\"}") : (503, "")).Map("transcribe.example");
        string wav = Path.Combine(cache.Path, "answer.wav");
        File.WriteAllBytes(wav, new byte[4]);
        var whisper = new WhisperConnection();

        // Each turn fails twice before it is heard; one scene's whisper serves every turn.
        Assert.Equal("Yes.", Await(whisper.RequestAsync("https://transcribe.example/t", wav)));
        Assert.Equal("Yes.", Await(whisper.RequestAsync("https://transcribe.example/t", wav)));
        // Two requests of three tries each make six calls, so the try count starts over for each
        // request on the same instance.
        Assert.Equal(6, calls);
    }

    [Fact]
    public void WhisperConnectionPicksTheChoiceWhoseScoreClearsTheLengthThreshold()
    {
        TestHost.Start();
        using var cache = new TempCache();
        // The second argument replaces the default key asset; its rows allow 1 lost word for
        // choices of 1 to 4 words and 2 for choices of 5 to 99.
        SignedInWithAiKeys("similarity_judgement_params", "{\"similarity_judgment\":[{\"min\":1,\"max\":4,\"loss_count\":1},{\"min\":5,\"max\":99,\"loss_count\":2}]}");
        var whisper = new WhisperConnection();
        // Index 1 is the expected match; the five-word choice at index 0 falls in the second row's
        // range.
        var choices = new List<string> { "I like pears very much.", "I like apples." };

        // "i like apple" is one word off both "i like apples" (2 of 3 words: 66 %) and needs 66 % for three words.
        Assert.Equal(1, whisper.CheckAnser(choices, "I like apple!", null));
        // "you like apple" shares only "like" with "i like apples", 1 of 3 words, which is below
        // the threshold, so the result is -1.
        Assert.Equal(-1, whisper.CheckAnser(choices, "You like apple", null));
        // Julius wins on a tie or better.
        Assert.Equal(0, whisper.CheckAnserComparisonJulius(choices, "You like apple", "I like pears very much"));
        // A choice with a name inside: the transcript is scored against the words around the name.
        Assert.Equal(0, whisper.CheckAnser(new List<string> { "Hi, I'm _NAME_. Nice to meet you.", "I like apples." }, "Hi, I'm Ken. Nice to meet you.", null));
    }

    [Fact]
    public void TheDownloadFetchesTheListThenTheBundlesAndKeepsThemCached()
    {
        TestHost.Start();
        using var cache = new TempCache();
        var list = Bundle(("list.json", ListJson), ("Terms.txt", "Terms of use"));
        var common = Bundle(("llm_param.json", "{\"model\":\"m\"}"));
        using var server = new LocalServer(r =>
        {
            // The query string is cut off before the paths are matched.
            string path = r.Path.Split('?')[0];
            // Only the list bundle and the common-text bundle named with Hash are served; any
            // other path gets 404.
            var body = path == "/AssetBundle//219/List/Windows/lspack_0" ? list : path == "/AssetBundle//219/Base/Windows/commontext_project_" + Hash ? common : null;
            return (body == null ? 404 : 200, body);
        }).Map(ApiHost);
        var bundles = AssetBundleManager.Instance;

        // Initialize runs asynchronously; its status leaves init once loading the list succeeds or
        // fails.
        bundles.Initialize();
        Assert.True(TestHost.Until(() => bundles.isStatus != AssetBundleManager.Status.init));
        Assert.Equal(AssetBundleManager.Status.Success, bundles.isStatus);
        Assert.Equal("Terms of use", DataManager.Instance.GetTermsStrings());
        Assert.True(Done(bundles.isAssetBundleInfoList.MakeDownloardList(), bundles));
        // 100 is the isSize given in ListJson.
        Assert.Equal(100, bundles.isAssetBundleInfoList.GetDownloadMaxSize());
        bool complete = false;
        // The failure callback throws, so any download error fails the test.
        Assert.True(Done(bundles.DownloadAll(() => complete = true, e => throw new Exception(e.ToString()), (n, max, size, maxSize) => { }), bundles));

        Assert.True(complete);
        Assert.Equal("{\"model\":\"m\"}", DataManager.Instance.GetCommonTextAsset("llm_param").text);
        Assert.True(Done(bundles.isAssetBundleInfoList.MakeDownloardList(), bundles));
        Assert.Equal(0, bundles.isAssetBundleInfoList.GetDownloadMaxNum()); // cached under its hash
        // Two requests, one for the list and one for the single bundle, so the second
        // MakeDownloardList fetched nothing.
        Assert.Equal(2, server.Requests.Count);
    }

    /// <summary>
    /// Waits on the UniTask awaiter through TestHost.Until and returns its result; GetResult
    /// rethrows the exception of a faulted task.
    /// </summary>
    static T Await<T>(Cysharp.Threading.Tasks.UniTask<T> task)
    {
        var awaiter = task.GetAwaiter();
        Assert.True(TestHost.Until(() => awaiter.IsCompleted));
        return awaiter.GetResult();
    }

    /// <summary>
    /// Used both in ListJson and in the served bundle path, which ties the list entry to its URL
    /// and cache key.
    /// </summary>
    const string Hash = "0123456789abcdef0123456789abcdef";
    const string ListJson = "{\"lists\":[{\"isName\":\"commontext_project\",\"isHath\":\"" + Hash + "\",\"isSize\":100}]}";

    /// <summary>Signed in with AI keys sealed by a test key, and the common texts downloaded holding that AES key.</summary>
    static void SignedInWithAiKeys(string keyAsset, string asset = null)
    {
        // Both strings are 16 ASCII bytes, so Aes uses a 128-bit key and an IV the size of a
        // block.
        const string key = "0123456789abcdef", iv = "fedcba9876543210";
        using var aes = Aes.Create();
        var plain = Encoding.UTF8.GetBytes("sk-test");
        // Aes.Create defaults to CBC with PKCS7 padding; the ciphertext is stored as Base64.
        string sealedKey = Convert.ToBase64String(aes.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)).TransformFinalBlock(plain, 0, plain.Length));
        // The same sealed value fills both key fields, so each connection decrypts it to
        // "sk-test".
        PlayData.Instance.accountLoginResponseData = new WebApiManager.AccountLoginResponse { encryptedAzureOpenApiKey = sealedKey, encryptedAzureApiKey = sealedKey };
        var abm = AssetBundleManager.Instance;
        // Clears the bundles, loads the list and marks the status as Success, so the code sees a
        // finished download without any network.
        abm.ClearAssetBundle();
        abm.isAssetBundleInfoList = JsonUtility.FromJson<AssetBundleInfoList>(ListJson);
        abm.isAssetBundleInfoList.init();
        abm.isStatus = AssetBundleManager.Status.Success;
        // Saved under the hash from the list so lookups find it cached; by default the asset is
        // JSON holding the key and iv.
        AssetBundleCacheManager.Save("commontext_project", abm.isAssetBundleInfoList.GetHash("commontext_project"),
            Bundle((keyAsset + ".json", asset ?? $"{{\"key\":\"{key}\",\"iv\":\"{iv}\"}}")));
    }

    /// <summary>An asset bundle in the stand-in's form: a zip of the assets at their paths.</summary>
    internal static byte[] Bundle(params (string name, string text)[] assets)
    {
        var m = new MemoryStream();
        // leaveOpen keeps the MemoryStream readable after the archive is disposed, and disposing
        // the archive is what finishes the zip.
        using (var zip = new ZipArchive(m, ZipArchiveMode.Create, true))
            foreach (var (name, text) in assets)
                using (var w = new StreamWriter(zip.CreateEntry("Assets/Data/" + name).Open())) w.Write(text);
        // Read after the archive is closed, so the bytes hold a complete zip.
        return m.ToArray();
    }

    /// <summary>A fresh folder behind Application.temporaryCachePath for one test.</summary>
    sealed class TempCache : IDisposable
    {
        /// <summary>
        /// Records the previous cache path at construction so Dispose can restore it.
        /// </summary>
        readonly string old = StubHost.Settings.CachePath;
        /// <summary>
        /// A GUID name gives each instance its own folder.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nettest-" + Guid.NewGuid().ToString("N"));
        public TempCache() { Directory.CreateDirectory(Path); StubHost.Settings.CachePath = Path; }
        /// <summary>
        /// Restores the old path before deleting the folder and everything in it.
        /// </summary>
        public void Dispose() { StubHost.Settings.CachePath = old; Directory.Delete(Path, true); }
    }
}
