/*
 * Drives the Home scene's pages and the StudyHome scene through their real views, each test
 * answering the game's web calls from a LocalServer whose route switch returns fixed JSON. Every
 * test runs its taps inside TestHost.Log and finally checks that the captured log holds no
 * "[Exception]". Open, PopupMessage, ClosePopup and Number are the shared steps. Open taps a
 * button and returns only once a new page object exists and the Home scene has settled, so the
 * next tap lands on that page. Assertions read shown texts, PlayData and HomeManager state, and
 * the bodies the server recorded, which tie each request back to the values the earlier responses
 * supplied.
 */
using System;
using System.Linq;
using Project.Common;
using Project.Home;
using StubHost;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

/// <summary>Home's guild, friend, mission, present, inventory, record, view and handover pages through the shipped views.</summary>
/// <remarks>A fresh device: no saved preferences, so each first visit shows its help.</remarks>
public class HomePagesTests : FreshDevice
{
    /// <summary>
    /// Host name passed to Map on every LocalServer in this class, so the game's requests to it are
    /// answered by that test's route switch.
    /// </summary>
    const string ApiHost = "api.learning-service.example";

    /// <summary>Taps a button and waits until the page it opens stands and its change has ended (closing the help of a first visit).</summary>
    internal static T Open<T>(Component button, bool help = false) where T : Component
    {
        // Remembers the page of type T already present, if any, so the wait below accepts only a
        // different instance; otherwise reopening a page type that is still on screen would pass
        // at once.
        var before = Object.FindObjectOfType<T>();
        Click(button);
        // On a first visit the help covers the page, so it is closed before waiting for the page
        // to settle.
        if (help) HomeTests.CloseHelp();
        // Until returns false when the limit passes without the condition holding, and Assert.True
        // turns that into a failure naming no page, so a wrong button shows up here.
        Assert.True(TestHost.Until(() => Object.FindObjectOfType<T>() is T page && page != before, 400));
        TestHost.Frames(2);
        var home = HomeManager.Instance();
        // The page counts as settled only when no fade runs, HomeManager is neither handling a
        // click nor waiting to fade in, and the EventSystem takes input again; a tap sent earlier
        // could be dropped or reach the old page.
        Assert.True(TestHost.Until(() => !FadeManager.IsFade() && !home.isClick && !home.isFadeInWait && EventSystem.current.enabled, 400));
        TestHost.Frames(2);
        // Looked up again instead of using the instance seen in the wait, whose pattern variable
        // does not leave the lambda.
        return Object.FindObjectOfType<T>();
    }

    /// <summary>The message of the small popup once it has opened: its normal text, or its error text.</summary>
    internal static string PopupMessage()
    {
        // HomeTests.Shown waits for the popup and returns it, so this call also serves as a wait
        // for the popup to appear.
        var popup = HomeTests.Shown<PopupS_Controller>();
        var normal = popup.m_explain1Text.GetComponent<Text>().text;
        // An empty normal text means the message sits in the error text; when both are empty the
        // empty error text is returned.
        return normal != "" ? normal : popup.m_attention2Text.GetComponent<Text>().text;
    }

    /// <summary>Taps the small popup's OK and waits until it has closed.</summary>
    internal static void ClosePopup()
    {
        // The popup is kept in a variable because the wait below relies on Unity's overloaded ==,
        // which makes a destroyed object compare equal to null.
        var popup = Object.FindObjectOfType<PopupS_Controller>();
        Tap(popup.m_buttonOK);
        Assert.True(TestHost.Until(() => popup == null, 60));
    }

    /// <summary>
    /// Find walks the slash-separated child path; a missing child gives null and the following
    /// GetComponent throws, failing the test at that step.
    /// </summary>
    internal static int Number(Component view, string child) => view.transform.Find(child).GetComponent<LayoutUGUINumber>().Number;

    /// <summary>
    /// Walks the guild flow from the footer: list, top, members, missions, unconfirmed quests and
    /// info, then the official list, joining by code and creating a guild, checking that PlayData's
    /// guild id follows the ids the server returns.
    /// </summary>
    [Fact]
    public void GuildPagesShowTheServersListsJoinByCodeAndCreateAGuild()
    {
        // Each path maps to a status and body; any path not listed gets 404 with an empty body, so
        // an unexpected call shows up as a failed request instead of data.
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            "/api/guild/list" => (200, "[0,[[5,\"Owls\",8,\"Ann\",0]]]"),
            "/api/guild/top" => (200, "[0,1,0,\"Owls\",\"Hoot\",8,1,1,1,[[31,\"Shop talk\",1700000000,0,0,[]]]]"),
            "/api/guild/member" => (200, "[0,1,0,1,1,1,2,30,[[42,4501,\"Ann\",12,1],[7,4500,\"Bob\",3,0]]]"),
            "/api/guild/mission" => (200, "[0,[[9,\"Quests\",20,1700000000,1,[3,3],[1,0,0,1,100],\"tok\",0]]]"),
            "/api/guild/mission_reward" => (200, "[0,[]]"),
            "/api/guild/unapproved" => (200, "[0,[[40,\"New quest\",\"Bob\"]]]"),
            "/api/guild/info" => (200, "[0,\"owls-master\"]"),
            "/api/guild/official" => (200, "[0,[[1,\"Learners\",\"Staff\",0]]]"),
            "/api/guild/join" => (200, "[0,6]"),
            "/api/guild/create" => (200, "[0,\"owlets-master\",\"tmp-1\"]"),
            _ => (404, ""),
        }).Map(ApiHost);
        // The whole UI walk runs inside TestHost.Log so its log text can be searched for
        // exceptions once the walk ends.
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            var footer = Object.FindObjectOfType<HomeButtonController>();
            var bg = Object.FindObjectOfType<CommonBgController>();
            var guilds = Open<GuildSelectController>(footer.m_guildButton, help: true);
            var row = Assert.Single(Object.FindObjectsOfType<GuildNameListController>());
            // The list entry [5,"Owls",8,"Ann",0] supplies the name, the master and the rank 8;
            // the tuple compares all three in one assertion.
            Assert.Equal(("Owls", "Ann", 8), (Text(row, "txt_guild_name (TextView)"), Text(row, "txt_master_name (TextView)"), Number(row, "num_rank (AbsoluteLayout)")));

            var top = Open<GuildTopController>(row.transform.Find("bt_guild (AbsoluteLayout)"));
            // The guild id 5 is the first field of the tapped list entry.
            Assert.Equal(5, PlayData.Instance.isGuildId);
            Assert.Equal("Hoot", Text(top, "guild_base (AbsoluteLayout)/txt_message (TextView)"));
            Assert.Equal("Shop talk", Text(Assert.Single(Object.FindObjectsOfType<GuildQuestListController>()), "txt_quest_name (TextView)"));

            // bg is the shared background controller found before the pages opened; its buttons
            // switch between the guild's sub-pages.
            var members = Open<GuildMemberController>(bg.m_guildMemberButton);
            Assert.Equal(new[] { "Ann", "Bob" }, Object.FindObjectsOfType<GuildMemberListController>().Select(m => Text(m, "txt_name (TextView)")));
            // Two matches the two entries in the member response's last list.
            Assert.Equal(2, Number(members, "guild_base (AbsoluteLayout)/num_all (AbsoluteLayout)"));

            Open<GuildMissionController>(bg.m_guildMissionButton);
            var mission = Assert.Single(Object.FindObjectsOfType<GuildMissionListController>());
            Assert.Equal("Quests", Text(mission, "txt_explain (TextView)"));
            // Tapping the mission's get button answers with a popup, read and closed before the
            // next page is opened.
            Click(mission.transform.Find("bt_get (AbsoluteLayout)"));
            Assert.Equal("報酬を受け取りました。", PopupMessage());
            ClosePopup();

            Open<GuildUnconfirmedQuestController>(bg.m_unconfirmedQuestButton);
            Assert.Equal("Bob", Text(Assert.Single(Object.FindObjectsOfType<GuildQuestListController>()), "txt_creater (TextView)"));
            var info = Open<GuildInfoController>(bg.m_guildInfoButton);
            Assert.Equal("owls-master", Text(info, "guild_base (AbsoluteLayout)/txt_login_id (TextView)"));

            // Back to the guild top, then the list; the official guilds; joining by a code the server knows.
            var back = bg.m_backButton;
            // The same back button is used twice: first from info back to the guild top, then from
            // the top to the guild list.
            Open<GuildTopController>(back);
            guilds = Open<GuildSelectController>(back);
            Open<OfficialGuildController>(guilds.transform.Find("guild_base (AbsoluteLayout)/bt_official (AbsoluteLayout)"));
            Assert.Equal("Learners", Text(Assert.Single(Object.FindObjectsOfType<GuildNameListController>()), "txt_guild_name (TextView)"));
            guilds = Open<GuildSelectController>(back);
            var code = Open<GuildCodeController>(guilds.transform.Find("guild_base (AbsoluteLayout)/bt_code (AbsoluteLayout)"));
            // Setting InputField.text directly stands in for typing; the send button then reads
            // the field.
            code.GetComponentInChildren<InputField>().text = "OWL-123";
            Click(code.transform.Find("guild_base (AbsoluteLayout)/bt_send (AbsoluteLayout)"));
            Assert.Equal("ギルドに参加しました。", PopupMessage());
            // The join popup's OK leads to the guild top, and the guild id becomes 6, the second
            // field of the join response [0,6].
            Open<GuildTopController>(Object.FindObjectOfType<PopupS_Controller>().m_buttonOK);
            Assert.Equal(6, PlayData.Instance.isGuildId);

            // A new guild: asked first, created, then its master's sign-in is shown.
            guilds = Open<GuildSelectController>(back);
            var create = Open<GuildCreateController>(guilds.transform.Find("guild_base (AbsoluteLayout)/bt_create (AbsoluteLayout)"));
            create.GetComponentInChildren<InputField>().text = "Owlets";
            Click(create.transform.Find("guild_base (AbsoluteLayout)/bt_create (AbsoluteLayout)"));
            // The message is read only to wait for the confirmation popup; its text is not
            // checked.
            PopupMessage();
            Tap(Object.FindObjectOfType<PopupS_Controller>().m_buttonOK);
            // Waiting for the recorded create request means the message read next belongs to the
            // popup that follows the server's answer, not to the confirmation one.
            Assert.True(TestHost.Until(() => server.Requests.Any(q => q.Path == "/api/guild/create"), 60));
            Assert.Equal("「Owlets」\nを作成しました。", PopupMessage());
            info = Open<GuildInfoController>(Object.FindObjectOfType<PopupS_Controller>().m_buttonOK);
            // The login id and temporary password are the second and third fields of the create
            // response.
            Assert.Equal(("owlets-master", "tmp-1"), (Text(info, "guild_base (AbsoluteLayout)/txt_login_id (TextView)"), Text(info, "guild_base (AbsoluteLayout)/pass (AbsoluteLayout)/txt_pass (TextView)")));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>
    /// Covers the friend page's lists and an unknown friend code, a mission reward and a present
    /// taken from the box, and checks the exact bodies those actions sent.
    /// </summary>
    [Fact]
    public void FriendsMissionsAndPresentsShowTheServersListsAndTakeTheirActions()
    {
        // Counts present-list calls from inside the route: the first call lists one present and
        // every later one an empty box, so the list reloaded after receiving has no cells.
        int presentLists = 0;
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            "/api/friend/list" => (200, "[0,1,1,1,50,[[7,4502,\"Ann\",12]],[[\"e9\",1203,\"Bob\",3]],[[5,\"Ann\",\"Cleared\",1700000000,2,4]],\"U-1\"]"),
            "/api/friend/input" => (200, "[-30002,\"No such code\"]"),
            "/api/mission/list" => (200, "[0,[[1,11,\"Login\",0,1,[1,1],[1,0,0,1,50],\"tok\"]],[[21,\"Quests\",0,[2,10],[1,0,0,1,500]]]]"),
            "/api/mission/m_reward" => (200, "[0,[12,3,5,0,30,100,[0,1234617,50,0]]]"),
            "/api/pbox/list" => (200, presentLists++ == 0 ? "[0,1,1,[[77,1,0,0,1,500,\"Welcome\"]]]" : "[0,0,0,[]]"),
            "/api/pbox/get" => (200, "[0,[1,500],0,[12,3,5,0,30,100,[0,1235067,50,0]]]"),
            _ => (404, ""),
        }).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            var footer = Object.FindObjectOfType<HomeButtonController>();
            var friends = Open<FriendButtonControl>(footer.m_friendButton, help: true);
            // Friends and the picked-up users are cells of one kind; the activity has its own.
            Assert.Equal(new[] { "Ann", "Bob" }, Object.FindObjectsOfType<FriendDataCell>().Select(c => Text(c, "txt_name (TextView)")));
            // The activity cell shows the third field of the activity entry
            // [5,"Ann","Cleared",...].
            Assert.Equal("Cleared", Text(Assert.Single(Object.FindObjectsOfType<FriendActivityDataCell>()), "txt_activity (TextView)"));
            // "U-1" is the last field of the friend-list response, the user's own code.
            Assert.Equal("U-1", friends.m_userCode.text);
            // A code the server does not know: no request to register follows.
            Click(friends.m_requestTab);
            friends.m_otherUserCode.text = "ZZZ";
            Click(friends.m_searchButton);
            // Waiting for the request, then twenty frames, gives the answer time to arrive and any
            // popup time to open before the absence checks below.
            Assert.True(TestHost.Until(() => server.Requests.Any(q => q.Path == "/api/friend/input"), 60));
            TestHost.Frames(20);
            Assert.Null(Object.FindObjectOfType<PopupS_Controller>());
            // The error code -30002 comes with "No such code", and that message is what
            // HomeManager's friend data keeps.
            Assert.Equal("No such code", HomeManager.Instance().isFriendApiData.errorMessage);

            Open<MissionButtonControl>(footer.m_missionButton);
            // Only "Login", from the response's first list, is expected among the cells; the
            // "Quests" entry of the second list is not among them.
            Assert.Equal(new[] { "Login" }, Object.FindObjectsOfType<MissionCell>().Where(c => c.gameObject.activeInHierarchy).Select(c => Text(c, "txt_explain (TextView)")));
            Click(Object.FindObjectOfType<MissionCell>().transform.Find("bt_get (AbsoluteLayout)"));
            Assert.Equal("報酬を受け取りました。", PopupMessage());
            ClosePopup();

            Open<PresentBoxButtonControl>(footer.m_presentButton);
            var present = Assert.Single(Object.FindObjectsOfType<PresentCell>());
            // The present's amount 500 and title "Welcome" come from the box entry
            // [77,1,0,0,1,500,"Welcome"].
            Assert.Equal(("Welcome", "マテリアル×500"), (Text(present, "txt_title (TextView)"), Text(present, "txt_B_item_name (TextView)")));
            Click(present.transform.Find("bt_receive (AbsoluteLayout)"));
            Assert.Equal("マテリアル × 500\nを受け取りました。", PopupMessage());
            // Empty because the box was reloaded after receiving and the counter made that second
            // list empty.
            Assert.Empty(Object.FindObjectsOfType<PresentCell>());
        });
        // The unknown code went out once, as a one-element JSON array.
        Assert.Equal(new[] { "[\"ZZZ\"]" }, server.Requests.Where(q => q.Path == "/api/friend/input").Select(q => q.Body));
        // The reward body carries the mission entry's first two fields, 1 and 11, followed by its
        // token "tok".
        Assert.Equal("[1,11,\"tok\"]", server.Requests.Single(q => q.Path == "/api/mission/m_reward").Body);
        // The present body is the box entry's first two fields, 77 and 1.
        Assert.Equal("[77,1]", server.Requests.Single(q => q.Path == "/api/pbox/get").Body);
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>
    /// In view mode, tapping a placed piece in the room shows its name panel with both name texts.
    /// </summary>
    [Fact]
    public void MyCharaShowsTheNameOfATappedPiece()
    {
        using var server = HomeTests.Server("V1,0,330020425,420020411,120010001,2,3,1");
        // Declared outside the logged block so the checks after it can still reach the page.
        ViewModeButtonControl view = null;
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            view = Open<ViewModeButtonControl>(Object.FindObjectOfType<HomeButtonController>().m_viewButton);
            // The name panel starts hidden; the final checks show that the tap opened it.
            Assert.False(view.transform.Find("name").gameObject.activeSelf);
            // The user taps the chair standing on cell (2, 3).
            var room = ShopEditManager.Instance.isInteriorController.isInteriorView.isSelf;
            // Cell (2, 3) spans 2 to 3 cell sizes across and 3 to 4 up, so 2.5 and 3.5 cell sizes
            // give its centre; TransformPoint turns that room-local point into a world position.
            var at = room.TransformPoint(new Vector3(2.5f * InteriorView.cellSize, 3.5f * InteriorView.cellSize));
            // The click is delivered straight to InteriorEvent with equal press and release
            // positions, bypassing the input module.
            room.GetComponent<InteriorEvent>().OnPointerClick(new PointerEventData(EventSystem.current) { position = at, pressPosition = at });
            TestHost.Frames(2);
        });
        // The page stays View, so the tap only showed the name and opened no other page.
        Assert.Equal(HomeManager.PageType.View, HomeManager.Instance().GetNowPage());
        Assert.True(view.transform.Find("name").gameObject.activeSelf);
        Assert.Equal(("chair", "chair"), (Text(view, "name/txt_name_jp"), Text(view, "name/txt_name_en")));
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>
    /// Opens a friend's store list from the friend cell, picks the second store and checks that the
    /// friend's view loads that store's room.
    /// </summary>
    [Fact]
    public void AFriendsShopOpensFromTheFriendListThroughTheStoreSelect()
    {
        // The same room string is served by viewmode and compared at the end, so the room the game
        // keeps must be exactly what the server sent.
        const string Room = "V1,0,330020425,420020411,120010001,4,4,1";
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            "/api/friend/list" => (200, "[0,1,1,1,50,[[7,4502,\"Ann\",12]],[],[],\"U-1\"]"),
            "/api/home/shoplist" => (200, "[0,[[1,\"Ann's shop\"],[2,\"Annex\"]]]"),
            "/api/home/viewmode" => (200, $"[0,2,\"Annex\",0,\"{Room}\"]"),
            _ => (404, ""),
        }).Map(ApiHost);
        // Kept outside the logged block for the checks made after it.
        HomeManager home = null;
        string log = TestHost.Log(() =>
        {
            home = HomeTests.StartHome();
            Open<FriendButtonControl>(Object.FindObjectOfType<HomeButtonController>().m_friendButton, help: true);
            Click(Assert.Single(Object.FindObjectsOfType<FriendDataCell>()).transform.Find("bt_store (AbsoluteLayout)"));
            PopupStoreSelect stores = null;
            // The popup counts as ready only once its explain text is filled, which follows the
            // shop-list answer.
            Assert.True(TestHost.Until(() => (stores = Object.FindObjectOfType<PopupStoreSelect>()) != null && stores.m_explainText.text != "", 120));
            TestHost.Frames(12);
            // Index 1 is the second store, "Annex", whose id is 2.
            Tap(stores.m_storeButtonList[1]);
            Assert.Equal("【Annex】\nに移動しますか？", stores.m_storeNameText.text);
            Open<ViewModeButtonControl>(stores.m_okButton);
        });
        // FriendView, not View, marks that the room shown belongs to another user.
        Assert.Equal(HomeManager.PageType.FriendView, home.GetNowPage());
        Assert.Null(Object.FindObjectOfType<PopupStoreSelect>());
        Assert.Equal(("Annex", Room), (home.isHomeApiControer.shopName, home.isHomeApiControer.isInteriorData));
        // The friend id 7 is the first field of the friend entry and 2 is the chosen store's id,
        // so both bodies trace back to earlier answers.
        Assert.Equal(new[] { "/api/home/shoplist [7]", "/api/home/viewmode [7,2]" },
            server.Requests.Where(q => q.Path is "/api/home/shoplist" or "/api/home/viewmode").Select(q => q.Path + " " + q.Body));
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>
    /// Opens the inventory, checks the interior tab's piece count, then switches to the item tab
    /// and checks its single item.
    /// </summary>
    [Fact]
    public void InventoryShowsTheOwnedPiecesAndItems()
    {
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            // two chairs, new since the last visit; four battery chargers; no icons
            "/api/inventory/list" => (200, "[0,[[9,120010001,2,1]],[[9,120010001,2,1]],[[3,10010,4]],[]]"),
            _ => (404, ""),
        }).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            // The item button's first child is what Open taps to reach the inventory.
            var inventory = Open<InventoryTabButtonControl>(Object.FindObjectOfType<HomeButtonController>().m_itemButton.transform.GetChild(0));
            // The interior tab opens on the new pieces.
            var pieces = Object.FindObjectsOfType<ReuseInteriorCellController>().Where(c => c.gameObject.activeInHierarchy);
            // Only the owned chair entry appears, and its count 2 is the third field of
            // [9,120010001,2,1].
            Assert.Equal(new[] { "2" }, pieces.Select(c => Text(c, "txt_num")));

            Click(inventory.transform.Find("inventory_base (AbsoluteLayout)/bt_tab_item (AbsoluteLayout)"));
            // Item cells are built only after the tab switch, so they are awaited before being
            // read.
            Assert.True(TestHost.Until(() => Object.FindObjectOfType<InventoryDataCell>() != null, 60));
            var item = Assert.Single(Object.FindObjectsOfType<InventoryDataCell>());
            // The count "4" is the last field of the item entry [3,10010,4].
            Assert.Equal(("バッテリー充電器", "4"), (Text(item, "txt_name (TextView)"), Text(item, "txt_num (TextView)")));
        });
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>
    /// Follows the record pages: play and clear counts, history, collection and the study chart
    /// down to a small list, checking the bodies of the chart's follow-up requests.
    /// </summary>
    [Fact]
    public void RecordsShowTheGradesHistoryCollectionAndStudyChart()
    {
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/home/shop" => (200, HomeTests.Shop()),
            // evaluations 2, 3, 1 and judgement 3; play and clear counts of quest, story, mini lesson, speech training, say it, role play, special
            "/api/record/grade" => (200, "[0,2,3,1,3,10,8,20,18,30,28,40,38,50,48,60,58,70,68]"),
            "/api/record/history" => (200, "[0,\"2024/05/01\",[[1,\"Greetings\",1,2,3,4,0,2,\"\",1700000000]]]"),
            "/api/inventory/collection" => (200, "[0,[[1,120010001,1],[2,120020001,0]]]"),
            "/api/studymap/major" => (200, "[0,400,1000,500,0,100]"),
            "/api/studymap/medium" => (200, "[0,[[1,1,500,2],[1,2,0,1]]]"),
            "/api/studymap/small" => (200, "[0,[[1,\"Greetings\",10,4]]]"),
            _ => (404, ""),
        }).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            HomeTests.StartHome();
            var footer = Object.FindObjectOfType<HomeButtonController>();
            Open<RecordController>(footer.m_recordButton);
            // A row for each kind of study, in the order the grades list them (special moved last), then the history button.
            var rows = Object.FindObjectsOfType<RecordListController>();
            // The grade response pairs play and clear counts, 10 and 8, 20 and 18, up to 70 and
            // 68; the play values should appear in row order.
            Assert.Equal(new[] { 10, 20, 30, 40, 50, 60, 70 }, rows.Select(c => Number(c, "num_play (AbsoluteLayout)")));
            Assert.Equal(new[] { 8, 18, 28, 38, 48, 58, 68 }, rows.Select(c => Number(c, "num_clear (AbsoluteLayout)")));

            // The history button sits in the table of the record list's button controller, not on
            // the footer.
            var history = Open<HistoryController>(Object.FindObjectOfType<RecordListButtonController>().transform.Find("tbl_list (AbsoluteLayout)/bt_history (AbsoluteLayout)"));
            Assert.Equal("2024/05/01", Text(history, "history_base (AbsoluteLayout)/txt_date (TextView)"));
            Assert.Equal("Greetings", Text(Assert.Single(Object.FindObjectsOfType<HistoryListController>()), "txt_explain (TextView)"));

            // The collection: the piece the user has is shown, the other one is hidden.
            Open<CollectionController>(footer.m_designBookButton);
            var cells = Object.FindObjectsOfType<CollectionCellController>().Where(c => c.gameObject.activeInHierarchy).ToArray();
            // The collection entries end in 1 and 0, the owned and the missing piece, which leave
            // the thumbnails enabled and disabled.
            Assert.Equal(new[] { true, false }, cells.Select(c => c.m_thumbnail.enabled));

            // The study chart greys each kind above its clear rate; quest leads to its medium list, then to a small one.
            var chart = Open<StudyChartController>(footer.m_studyChartButton);
            // Reads the bottom offset of the mask inside a kind's button, the amount the chart
            // covers above its clear rate.
            float Cleared(UguiInfoComponent kind) => kind.GetComponentInChildren<Mask>().GetComponent<RectTransform>().offsetMin.y;
            Assert.Equal((200f, 100f, 0f), (Cleared(chart.m_questButton), Cleared(chart.m_storyButton), Cleared(chart.m_trainingButton)));
            // Open waits for the first medium cell to exist, the sign that quest's medium list has
            // loaded.
            Open<StudyChartMediumCell>(chart.m_questButton);
            var medium = Object.FindObjectsOfType<StudyChartMediumCell>();
            // Two cells for the two entries of the medium response.
            Assert.Equal(2, medium.Length);
            var small = Open<StudyChartSmallCell>(medium[0].transform.Find("bt_medium (AbsoluteLayout)"));
            // The small entry [1,"Greetings",10,4] shows as "4/10", its fourth field over its
            // third.
            Assert.Equal(("Greetings", "4/10"), (Text(small, "txt_name (TextView)"), Text(small, "txt_progress (TextView)")));
        });
        // The medium request names only contents_id 1, quest; the small one adds sub_contents_id 1
        // from the first medium entry's second field.
        Assert.Equal(new[] { "{\"contents_id\":1}", "{\"contents_id\":1,\"sub_contents_id\":1}" },
            server.Requests.Where(q => q.Path is "/api/studymap/medium" or "/api/studymap/small").Select(q => q.Body));
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>
    /// Runs the StudyHome scene for a group user: the unit list and its details, the handover
    /// password accepted once and refused once, then a unit's lessons and contents up to starting a
    /// quest.
    /// </summary>
    [Fact]
    public void AGroupUserSeesTheUnitsAndSetsTheHandoverPasswordFromTheMenuAndARefusedOneChangesNothing()
    {
        // A group user signed in (not a school's): StudyHome is their home, listing the class's units (and their details panel), its menu has
        // the handover password, and a unit lists its lessons, a lesson its contents, whose details popup starts one.
        using var forgotten = MiniGameTests.Forgotten();
        // PlayData is filled before the scene starts, so StudyHome reads an organization user who
        // is not flagged as a school's.
        var play = PlayData.Instance;
        play.accountLoginResponseData = new WebApiManager.AccountLoginResponse();
        (play.UserCode, play.affiliationName, play.isOrganization, play.IsSolvitraFlag) = ("U-7", "Class 1", true, false);
        // Counts password calls: the first is accepted with [0], every later one refused with
        // -20010.
        int sent = 0;
        using var server = new LocalServer(r => r.Path switch
        {
            "/api/material/unit_list" => (200, "[0,1,0,5,[[31,\"Unit 1\",\"Greetings\"],[32,\"Unit 2\",\"Shopping\"]]]"),
            // two lessons (number, id, title, progress, contents: case, id, mode, stage, title, status, counts)
            "/api/material/lesson_list" => (200, "[0,[\"Unit 2\"],0,[[1,41,\"Lesson 1\",3,1,[[101,501,0,1,\"Hello\",0,3,1],[101,502,0,2,\"Hello again\",1,3,3]],[]],"
                + "[2,42,\"Lesson 2\",2,2,[[302,503,0,0,\"Emmy\",0,1,1]],[]]]]"),
            "/api/organization/start" => (200, "[0,0,[],0,1]"),
            "/api/account/change_password" => (200, sent++ == 0 ? "[0]" : "[-20010,\"Use another password\"]"),
            _ => (404, ""),
        }).Map(ApiHost);
        string log = TestHost.Log(() =>
        {
            // The scene starts straight at StudyHome, without passing through Title or Home.
            Player.Start("StudyHome");
            UserDataSave.Instance.Initialization();   // as Title does before the sign-in
            Project.StudyHome.StudyHomeController home = null;
            bool Shows(Project.StudyHome.StudyHomeController.Status page) => home.isStatus == page && !FadeManager.IsFade();
            // The wait ends only when the manager stands, the controller exists and the STUDY page
            // shows with no fade.
            Assert.True(TestHost.Until(() => Stands<Project.StudyHome.StudyHomeManager>(s => s.gameObject.AddComponent<InitializeUI>())
                && (home = Object.FindObjectOfType<Project.StudyHome.StudyHomeController>()) != null && Shows(Project.StudyHome.StudyHomeController.Status.STUDY), 300));
            Assert.Equal(new[] { "Unit 1", "Unit 2" }, home.scrollContent.GetComponentsInChildren<StudyHome_L_CellButtonController>()
                .Select(u => Text(u, "bt_unit (AbsoluteLayout)/txt_unit (TextView)")));
            // Each unit gives one details row: its name, two spaces, its title and a newline, the
            // last row included.
            Assert.Equal("Unit 1  Greetings\nUnit 2  Shopping\n", Text(Object.FindObjectOfType<PushOpenLayoutController>(), "tab (AbsoluteLayout)/txt_details (TextView)"));
            Click(home.optionButton.transform.GetChild(0));
            Assert.True(TestHost.Until(() => Shows(Project.StudyHome.StudyHomeController.Status.MENU), 300));
            TestHost.Frames(2);
            // Single also checks that exactly one active handover button exists and throws if
            // there are none or several.
            var handover = Object.FindObjectsOfType<Button>().Single(b => b.name == "bt_handover_password" && b.gameObject.activeInHierarchy);
            Click(handover);
            Assert.True(TestHost.Until(() => Shows(Project.StudyHome.StudyHomeController.Status.HandOverPassword), 300));
            var page = Object.FindObjectOfType<HandOverPasswordSettingController>();
            // The page shows the user code set on PlayData before the start.
            Assert.Equal("U-7", Text(page, "txt_id"));

            var password = page.GetComponentInChildren<InputField>();
            password.text = "pass1234";
            Click(page.transform.Find("bt_save"));
            // The first save is accepted, so the registered popup opens and is closed.
            Assert.Equal("パスワードを登録しました。", PopupMessage());
            ClosePopup();
            // a refused one is not kept, and no popup says it was registered
            password.text = "pass5678";
            Click(page.transform.Find("bt_save"));
            // The refused save makes the second request; waiting for it, then fifteen frames,
            // leaves time for a popup that must not open.
            Assert.True(TestHost.Until(() => server.Requests.Count(r => r.Path == "/api/account/change_password") == 2, 120));
            TestHost.Frames(15);
            Assert.Null(Object.FindObjectOfType<PopupS_Controller>());

            Click(home.studyTopButton.transform.GetChild(0));
            Assert.True(TestHost.Until(() => Shows(Project.StudyHome.StudyHomeController.Status.STUDY), 300));
            // The second unit, id 32, is opened, which explains the lesson-list body checked at
            // the end.
            Click(home.scrollContent.GetComponentsInChildren<StudyHome_L_CellButtonController>()[1].transform.Find("bt_unit (AbsoluteLayout)"));
            Assert.True(TestHost.Until(() => Shows(Project.StudyHome.StudyHomeController.Status.SUBSTUDY), 300));
            const string M = "bt_group_list_m (AbsoluteLayout)", S = "bt_group_list_s (AbsoluteLayout)";
            var lessons = home.scrollContentS.GetComponentsInChildren<StudyHome_M_CellButtonController>();
            Assert.Equal(new[] { ("Lesson 1", "1/3", 1), ("Lesson 2", "2/2", 2) },
                lessons.Select(l => (Text(l, M + "/txt_title (TextView)"), Text(l, M + "/txt_gauge (TextView)"), Number(l, M + "/num_lesson (AbsoluteLayout)"))));
            // The small title is "Unit 2", the name inside the lesson response's second field.
            Assert.Equal("Unit 2", home.smallTitle.text);
            Click(lessons[0].transform.Find(M));
            TestHost.Frames(15);
            // a later content's button goes in before the earlier ones
            var contents = home.scrollContentS.GetComponentsInChildren<StudyHome_S_CellButtonController>();
            Assert.Equal(new[] { ("Hello again", "3/3"), ("Hello", "1/3") }, contents.Select(c => (Text(c, S + "/txt_title (TextView)"), Text(c, S + "/txt_item (TextView)"))));
            // Index 1 is "Hello", because the later content's cell comes first.
            Click(contents[1].transform.Find(S));
            PopupQuestDetailGroup details = null;
            Assert.True(TestHost.Until(() => (details = Object.FindObjectOfType<PopupQuestDetailGroup>()) != null, 60));
            TestHost.Frames(15);
            // The details popup takes its title from the chosen content.
            Assert.Equal("Hello", details.title.text);
            Tap(details.okButton);
            // OK sends the organization start, whose answer leads to the Quest scene.
            Assert.True(TestHost.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Quest", 600));
        });
        // Both passwords were sent, each as a one-element JSON array.
        Assert.Equal(new[] { "[\"pass1234\"]", "[\"pass5678\"]" }, server.Requests.Where(r => r.Path == "/api/account/change_password").Select(r => r.Body));
        // Only the accepted password is kept; the refused one left the saved value unchanged.
        Assert.Equal("pass1234", play.SaveAccountPW);
        // The lesson list was asked for unit 32, and the start body begins with Hello's case and
        // id, 101 and 501.
        Assert.Equal(("[32,0,0]", "[101,501,0,0]"), (server.Requests.Single(r => r.Path == "/api/material/lesson_list").Body,
            server.Requests.Single(r => r.Path == "/api/organization/start").Body));
        Assert.DoesNotContain("[Exception]", log);
    }

    /// <summary>
    /// Runs StudyHome for a school's student and opens the sound page from the my page tab to check
    /// the cache size shown and kept.
    /// </summary>
    [Fact]
    public void AStudentsSoundPageShowsTheSavedCacheSizeAndKeepsIt()
    {
        // A school's student: StudyHome lists the unit's lessons and its my page opens the sound page, whose cache size is the saved 50 MB.
        var play = PlayData.Instance;
        // The login response carries the user code too, besides PlayData's own copy.
        play.accountLoginResponseData = new WebApiManager.AccountLoginResponse { userCode = "U-7" };
        (play.UserCode, play.isOrganization, play.IsSolvitraFlag) = ("U-7", true, true);
        // Every path answers 200; a path not listed gets "[0,[]]" instead of an error.
        using var server = new LocalServer(r => (200, r.Path switch
        {
            "/api/material/lesson_list" => "[0,[\"Unit 3\"],0,[[1,11,\"Greetings\",1,1,[[101,201,0,1,\"Hello\",0]],[]]]]",
            "/api/material/user_info" => "[0,\"Hanako\",\"S01\",\"hana\",\"Sakura School\",0,0,3,5,\"Every day\",1]",
            _ => "[0,[]]",
        })).Map(ApiHost);
        // Outside the logged block, because the cache checks run after it.
        Transform page = null;
        string log = TestHost.Log(() =>
        {
            Player.Start("StudyHome");
            GameObject home = null;
            // The home layout is found by its path under the canvas; the lesson top content inside
            // it marks that the lesson list has loaded.
            Assert.True(TestHost.Until(() => Stands<Project.StudyHome.StudyHomeManager>(s => s.gameObject.AddComponent<InitializeUI>())
                && (home = GameObject.Find("uGuiCanvas/Main/root_solvitra_home_layout_root(Clone)")) != null
                && home.GetComponentInChildren<StudyHomeLessonTopContent>() != null && !FadeManager.IsFade(), 300));
            // The my page tab button; the wait that follows needs its panel active and no fade
            // running.
            Click(home.transform.Find("tabs/myPage").GetComponent<Button>());
            Assert.True(TestHost.Until(() => home.transform.Find("myPage").gameObject.activeSelf && !FadeManager.IsFade(), 300));
            TestHost.Frames(2);
            // The sound entry sits in the my page's scrolled content and opens the sound panel.
            Click(home.transform.Find("myPage/top/scroll/content/sound").GetComponent<Button>());
            page = home.transform.Find("myPage/sound");
            Assert.True(TestHost.Until(() => page.gameObject.activeSelf && !FadeManager.IsFade(), 300));
            TestHost.Frames(2);
        });
        Assert.DoesNotContain("[Exception]", log);
        // Slider and text both show 50, the saved size.
        Assert.Equal((50f, "50"), (page.Find("cache/slider").GetComponent<Slider>().value, Text(page, "cache/value")));
        // Still 50 after the visit, so opening the page did not change the saved size.
        Assert.Equal(50, PlayData.Instance.VoiceMaxCacheSizeMB);
    }
}
