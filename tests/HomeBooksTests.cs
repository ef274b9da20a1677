using System.Linq;
using System.Reflection;
using Project.Common;
using Project.Home;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HomePagesTests;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>Home's sub-menu books, the map and the menu's contact, terms and license pages through the shipped views.</summary>
public class HomeBooksTests : FreshDevice
{
    /// <summary>
    /// The host every LocalServer in this class is mapped to, so the pages' requests reach the
    /// stub.
    /// </summary>
    const string ApiHost = "api.learning-service.example";

    /// <summary>The study selection (the Say It kind) and the sentence master (read once a run) are static: forgotten after each test.</summary>
    public override void Dispose()
    {
        // Cleared before base.Dispose. The ?. allows for a test that never created PlayData.
        PlayData.Instance?.ClearStudySelectedInfo();
        // Without this the next test would see this test's sentence master, since the master is
        // read only once a run.
        ForgetSentences();
        base.Dispose();
    }

    /// <summary>
    /// The field is found by name. If it is renamed, GetField returns null and this line throws a
    /// NullReferenceException.
    /// </summary>
    static void ForgetSentences() => typeof(SentenceManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    /// <summary>The rows a book's list shows, top first: a label row's text or a word or sentence row's English.</summary>
    static string[] Rows(ScrollRectEx list, string label, string row) =>
        list.content.Cast<Transform>().Where(r => r.gameObject.activeSelf)
            .OrderByDescending(r => ((RectTransform)r).anchoredPosition.y)
            .Select(r => r.Find(label).gameObject.activeSelf ? r.Find(label).GetComponentInChildren<Text>(true).text : r.Find(row).GetComponent<Text>().text)
            .ToArray();

    [Fact]
    public void TheSentenceBookListsItsSentencesNarrowsThemByASearchAndOpensADetail()
    {
        using var server = HomeTests.Server();
        // Exceptions inside the scene end up in the captured log rather than failing the test, so
        // each test finishes by asserting the log has none.
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            // Forgotten again after start, so the book reads the master from the bundle set up
            // next rather than one read while home started.
            ForgetSentences();
            // After three header lines, each row holds an id, a category, the English, the
            // Japanese and a voice file. Category 12 is the last one; the search at the end relies
            // on that.
            Bundle("commontext_project", ("ms_sentence", "id\nid\nid\n\"1\",\"1\",\"Can I help you?\",\"お手伝いしましょうか？\",\"s0001.mp3\"\n"
                + "\"2\",\"3\",\"I am sorry.\",\"ごめんなさい。\",\"s0002.mp3\"\n\"3\",\"12\",\"Shall we go?\",\"行きましょうか？\",\"s0003.mp3\",\"\""));
            // Only the third sentence has a voice. 1600 samples at 16000 Hz last 0.1 s, so the
            // wait for its end below is short.
            Bundle("sentencebook_voice", ("s0003.wav", SpeechTests.Wave(new short[1600], 16000)));
            var book = Open<SentenceBookController>(Object.FindObjectOfType<HomeButtonController>().m_sentenceBookButton);
            string[] Listed() => Rows(book.m_scrollRect, "BookLabel", "SentenceNode/Fitter/NodeArea/txt_EN");
            // Each category's label comes before its sentences, and categories run in ascending
            // order (1, 3, 12).
            Assert.Equal(new[] { "伝える", "Can I help you?", "あやまる", "I am sorry.", "提案する", "Shall we go?" }, Listed());

            // the search field drops emoji
            book.m_serachInputField.text = "\U0001F600i am";
            Assert.Equal("i am", book.m_serachInputField.text);
            // Setting text does not raise onEndEdit, so it is invoked here to run the search as
            // finishing an edit would.
            book.m_serachInputField.onEndEdit.Invoke(book.m_serachInputField.text);
            TestHost.Frames(10);
            Assert.Equal(new[] { "あやまる", "I am sorry." }, Listed());

            // The row's detail opens with its Japanese.
            var row = book.m_scrollRect.content.GetComponentsInChildren<SentenceNodeManager>().Single(n => n.transform.Find("SentenceNode").gameObject.activeSelf);
            Click(row.transform.Find("SentenceNode/Fitter/btn_Detail"));
            Assert.Equal("ごめんなさい。", Text(row, "SentenceNode/Fitter/NodeArea/NodeDetail/txt_JP"));

            // A scene picked in the popup lists its sentences.
            Click(book.m_sceneChoiceButton);
            TestHost.Frames(5);
            var popup = Object.FindObjectOfType<SentenceBookButtonController>();
            // The first cell's scene lists only the category-1 sentence.
            Click(popup.GetComponentsInChildren<SentenceBookButtonCell>()[0].transform.Find("bt_sentence_l (AbsoluteLayout)"));
            // A destroyed Unity object compares equal to null, so this waits until the popup is
            // gone.
            Assert.True(TestHost.Until(() => popup == null, 60));
            TestHost.Frames(5);
            Assert.Equal(new[] { "伝える", "Can I help you?" }, Listed());

            // The last category is searched too, and a row's voice plays, then frees the input again.
            book.m_serachInputField.text = "Shall";
            book.m_serachInputField.onEndEdit.Invoke(book.m_serachInputField.text);
            TestHost.Frames(30);
            // The scene picked above listed only category 1. A search still reaches category 12,
            // so it spans every category.
            Assert.Equal(new[] { "提案する", "Shall we go?" }, Listed());
            var voiceButton = book.m_scrollRect.content.GetComponentsInChildren<SentenceNodeManager>().Single(n => n.transform.Find("SentenceNode").gameObject.activeSelf)
                .transform.Find("SentenceNode/Fitter/btn_VoiceText").GetComponent<Button>();
            Click(voiceButton);
            var voice = book.GetComponent<AudioSource>();
            Assert.Equal("s0003", voice.clip.name);
            Assert.True(TestHost.Until(() => !voice.isPlaying, 60));
            TestHost.Frames(2);
            // While the voice plays, the input mask covers the list and the button is off. Both
            // must be back once it ends.
            Assert.False(book.m_inputMasks[0].activeSelf);
            Assert.True(voiceButton.enabled);
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void TheVocabularyBookListsWordsUnderTheirLettersJumpsToALetterNarrowsByASearchAndPlaysAWord()
    {
        using var server = HomeTests.Server();
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            // Rows are id, English, Japanese and voice name. apple comes before ant in the master,
            // and the expected order below keeps that.
            Bundle("commontext_project", ("ms_words", "id\nid\nid\n\"1\",\"apple\",\"りんご\",\"w0001\"\n\"2\",\"ant\",\"あり\",\"w0002\"\n\"3\",\"bird\",\"とり\",\"w0003\""));
            // 16000 samples at 16000 Hz last one second, so the clip is still playing when it is
            // checked right after the tap.
            Bundle("vocabularybook_a", ("w0001.wav", SpeechTests.Wave(new short[16000], 16000)));
            var book = Open<VocabularyBookController>(Object.FindObjectOfType<HomeButtonController>().m_vocabularyBookButton);
            string[] Listed() => Rows(book.m_scrollRect, "BookLabel", "WordNode/txt_EN");
            // Words go under their first letter in master order, not alphabetical order.
            Assert.Equal(new[] { "A", "apple", "ant", "B", "bird" }, Listed());

            // The letter popup, moved one letter right: B.
            Click(book.m_choiceButton);
            var letters = HomeTests.Shown<PopupS_Controller>();
            // One step right from A is B.
            Tap(letters.m_buttonRightScroll);
            Tap(letters.m_buttonOK);
            Assert.True(TestHost.Until(() => letters == null, 60));
            TestHost.Frames(5);
            Assert.Equal(new[] { "B", "bird" }, Listed());

            book.m_searchInputField.text = "ap";
            book.m_searchInputField.onEndEdit.Invoke(book.m_searchInputField.text);
            TestHost.Frames(5);
            // "ap" keeps apple but not ant, and the letter label stays above it.
            Assert.Equal(new[] { "A", "apple" }, Listed());

            var apple = book.m_scrollRect.content.GetComponentsInChildren<VocabularyNodeManager>().Single(n => n.transform.Find("WordNode").gameObject.activeSelf);
            // The plain vocabulary book hides the favourite button that the Say It book shows.
            Assert.False(apple.transform.Find("WordNode/btn_Favorite").gameObject.activeSelf);
            Click(apple.transform.Find("WordNode/btn_Voice"));
            var voice = book.GetComponent<AudioSource>();
            Assert.True(voice.isPlaying);
            Assert.Equal("w0001", voice.clip.name);
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void TheSayItWordBookMarksTheSavedWordsAndAFavouriteTapSavesAWord()
    {
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            "/api/sayit/wordlist" => (200, "[0,[[2]]]"),
            "/api/sayit/wordadd" => (200, "[0]"),
            _ => (404, ""),
        }).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            Bundle("commontext_project", ("ms_sayitpack_lineup", "id\nid\nid\n\"1\",\"5\",\"apple\",\"りんご\",\"0\",\"0\"\n\"2\",\"5\",\"bird\",\"とり\",\"0\",\"0\""));
            // The Say It pack list of the word kind shows the menu's original pack button.
            PlayData.Instance.SelectedSayItType = PlayData.SayItType.TranslateWords;
            var book = Open<SayItBookController>(Object.FindObjectOfType<CommonBgController>().m_sayItOriginalPackButton);
            var list = book.transform.Find("oth_sayit_book_scr (AbsoluteLayout)/scroll_area (ScrollView)").GetComponent<ScrollRectEx>();
            Assert.Equal(new[] { "A", "apple", "B", "bird" }, Rows(list, "BookLabel", "WordNode/txt_EN"));
            var words = list.content.GetComponentsInChildren<VocabularyNodeManager>().Where(n => n.transform.Find("WordNode").gameObject.activeSelf)
                .OrderBy(n => Text(n, "WordNode/txt_EN")).ToArray();
            bool Saved(VocabularyNodeManager word) => word.transform.Find("WordNode/btn_Favorite/img_btn01").gameObject.activeSelf;
            Assert.Equal((false, true), (Saved(words[0]), Saved(words[1])));
            Assert.Equal(1, Number(book, "oth_sayit_book_scr (AbsoluteLayout)/num_l_left_1 (AbsoluteLayout)"));

            Click(words[0].transform.Find("WordNode/btn_Favorite"));
            // Saving waits on the wordadd answer, so the mark appears only later.
            Assert.True(TestHost.Until(() => Saved(words[0]), 60));
            Assert.Equal(2, Number(book, "oth_sayit_book_scr (AbsoluteLayout)/num_l_left_1 (AbsoluteLayout)"));
        });
        // The body carries apple's id from the lineup.
        Assert.Equal("[1]", server.Requests.Single(q => q.Path == "/api/sayit/wordadd").Body);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void TheMapShowsTheStoresAndItsGuildLeadsToTheGuildPage()
    {
        using var server = new LocalServer(r => r.Path switch
        {
            // shop 1 of the two the user owns
            "/api/home/shop" => (200, "[0,1,\"Shop\",0,\"\",[],[],\"\",[],\"\",0,0,2,[12,3,5,0,30,100,[0,1234567,50,0]]]"),
            "/api/home/shoplist" => (200, "[0,[[1,\"Shop\"],[2,\"Annex\"]]]"),
            "/api/guild/list" => (200, "[0,[[5,\"Owls\",8,\"Ann\",0]]]"),
            _ => (404, ""),
        }).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            var map = Open<MapButtonController>(Object.FindObjectOfType<HomeButtonController>().m_mapButton);
            (string, string) Footer() => (Text(map, "map_footer_set (AbsoluteLayout)/txt_store_name (TextView)"), Text(map, "map_footer_set (AbsoluteLayout)/txt_explain (TextView)"));
            // On opening, the footer names the current shop from the shop answer.
            Assert.Equal(("Shop", "どの店舗へ移動しますか？"), Footer());
            // The second store is the second shop of the shop list.
            Click(map.transform.Find("store02 (AbsoluteLayout)/bt_store (AbsoluteLayout)"));
            Assert.Equal(("Annex", "この店舗を「HOME」で表示する。"), Footer());

            Click(map.transform.Find("bt_guild (AbsoluteLayout)"));
            Assert.Equal(("ギルド", "ここに移動しますか？"), Footer());
            Open<GuildSelectController>(map.transform.Find("map_footer_set (AbsoluteLayout)/bt_ok (AbsoluteLayout)"));
            Assert.Equal("Owls", Text(Assert.Single(Object.FindObjectsOfType<GuildNameListController>()), "txt_guild_name (TextView)"));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void ContactOpensItsMailAndTermsAndLicenseShowTheirTexts()
    {
        using var server = HomeTests.Server();
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            // as the download of the bundle list does when the list brings no terms
            DataManager.Instance.SetTermsStrings(DataManager.Instance.GetTerms());
            // The license page joins these three in this order with no separator, so each text
            // carries its own trailing space.
            Bundle("commontext_project", ("CopyRight", "CEFR notice. "), ("Julius", "Julius licence. "), ("TOEIC", "TOEIC notice."));
            var menu = Object.FindObjectOfType<HomeButtonController>().m_optionButton.transform.GetChild(0);
            var back = Object.FindObjectOfType<CommonBgController>().m_backButton;
            // The indexes follow the order FindObjectsOfType returns the menu cells: 3 is contact,
            // 5 terms, 7 license.
            LayoutUGUIButton Cell(int i) => Object.FindObjectsOfType<MenuCellButtonController>()[i].GetComponentInChildren<LayoutUGUIButton>();

            Open<MenuButtonController>(menu);
            var contact = Open<ContactController>(Cell(3));
            Click(contact.transform.Find("bt_contact (AbsoluteLayout)"));

            Open<MenuButtonController>(back);
            var terms = Open<CommonTextController>(Cell(5));
            // Trimmed because the terms text comes with surrounding whitespace. The license text
            // below is compared as it stands.
            Assert.Equal("Terms of use: the text of the app's terms of use goes here.", terms.m_scrollRect.content.GetComponentInChildren<Text>().text.Trim());

            Open<MenuButtonController>(back);
            var license = Open<CommonTextController>(Cell(7));
            Assert.Equal("CEFR notice. Julius licence. TOEIC notice.", license.m_scrollRect.content.GetComponentInChildren<Text>().text);
        });
        // Read after the run: the contact button's OpenURL call lands in the captured log.
        Assert.Contains("Application.OpenURL: mailto:support@studyapp.example?subject=", log);
        Assert.DoesNotContain("[Exception]", log);
    }
}
