/*
 * Runs each screen through Example.Build, Engine.Start and Engine.Run, then checks the built
 * hierarchy, FB.Requests, PlayFab user data, the PlayerPrefs file or the captured console. Console
 * output, environment variables, FacebookManager's lists and FB.Requests are all process-wide
 * statics. The constructor resets them, and parallel runs are switched off so that no two tests
 * share them at once. Unless a test changes FB_GRAPH, reads use graph.json beside the test binary.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job through the example's scene, the scripts in src/ and the stand-ins, logged in with the
/// example's graph unless a test says otherwise.
/// </summary>
public class JobsTests
{
    /// <summary>
    /// Debug.Log and LogError both write to Console, the latter with an "Error: " prefix, so this
    /// writer collects every log line the screens print.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test.
    /// </summary>
    public JobsTests()
    {
        // Redirects the console for the whole process, which is safe to rely on only because tests
        // run one at a time.
        Console.SetOut(log);
        Environment.SetEnvironmentVariable("FB_GRAPH", Path.Combine(AppContext.BaseDirectory, "graph.json"));
        // Null lists make the friend screens ask the graph instead of drawing a cached list.
        FacebookManager.Instance.SetFriends(null);
        FacebookManager.Instance.SetInvitableFriends(null);
        // Without FB_LATENCY the wait is 0 seconds, so each answer comes on the first frame after
        // its request.
        Environment.SetEnvironmentVariable("FB_LATENCY", null);
        // FB.Requests is static and keeps growing, so it is cleared for Assert.Single and index
        // checks.
        FB.Requests.Clear();
    }

    static T Open<T>() where T : MonoBehaviour
    {
        // Depends on Example.Build's case names matching the class names.
        T screen = (T)Example.Build(typeof(T).Name);
        Engine.Start(screen);
        // Run returns only when no coroutine is waiting, so every graph answer has been handled by
        // then.
        Engine.Run();
        return screen;
    }

    static GameObject[] Rows(string panel)
    {
        // Find matches only active objects, so rows under the inactive Prefabs holder are not
        // counted.
        return GameObject.Find(panel).transform.children.Select(c => c.gameObject).ToArray();
    }

    static void UseGraph(string json)
    {
        // GetTempFileName creates the file, and the next line fills it with the given graph.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, json);
        Environment.SetEnvironmentVariable("FB_GRAPH", path);
    }

    [Fact]
    public void InviteSendsToTheFriendsLeftSelected()
    {
        InvitableFriendsManager screen = Open<InvitableFriendsManager>();
        GameObject[] rows = Rows("InvitableFriendsPanel_ScrollView");
        Assert.Equal(new[] { "UserId301", "UserId302", "UserId303" }, rows.Select(r => r.name));
        Assert.Equal("Finn Cole", rows[1].GetComponentInChildren<Text>().text);
        Sprite sprite = rows[1].GetComponentInChildren<Image>().sprite;
        Assert.Equal(("https://example.test/302.jpg", 50f, 50f), (sprite.texture.name, sprite.rect.width, sprite.rect.height));
        Assert.False(screen.loadingScreen.activeSelf);
        Assert.True(screen.inviteFriendsButton.interactable);

        // Row "UserId302" holds a Toggle, so the click flips it off. "Invite" has no Toggle, so it
        // calls the script's public method.
        Example.Click(screen, "UserId302");
        Example.Click(screen, "Invite");
        Request request = Assert.Single(FB.Requests);
        Assert.Equal(new[] { "301", "303" }, request.To);
        Assert.Equal(("Come and play this exciting game!", "Select friends to invite."), (request.Message, request.Title));
        Assert.Contains("friends successfully invited!", log.ToString());
    }

    [Fact]
    public void SelectAllTakesEveryoneOutAndPutsThemBack()
    {
        InvitableFriendsManager screen = Open<InvitableFriendsManager>();
        // SelectAll starts on, so the first click turns it off and the second turns it back on.
        // Toggle calls its listeners only when the value changes.
        Example.Click(screen, "SelectAll");
        Example.Click(screen, "Invite");
        Example.Click(screen, "SelectAll");
        Example.Click(screen, "Invite");
        Assert.Empty(FB.Requests[0].To);
        Assert.Equal(new[] { "301", "302", "303" }, FB.Requests[1].To);
    }

    [Fact]
    public void InviteWithoutPhotosDrawsPlainRowsSooner()
    {
        // Built by hand so that showPhoto is already false when Start runs.
        InvitableFriendsManager screen = (InvitableFriendsManager)Example.Build("InvitableFriendsManager");
        screen.showPhoto = false;
        Engine.Start(screen);
        Engine.Run();
        GameObject[] rows = Rows("InvitableFriendsPanel_ScrollView");
        Assert.Equal(new[] { "Eva Stone", "Finn Cole", "Gia Hart" }, rows.Select(r => r.GetComponentInChildren<Text>().text));
        Assert.All(rows, row => Assert.Null(row.GetComponentInChildren<Image>()));
        Assert.DoesNotContain("pic url", log.ToString());
    }

    [Fact]
    public void FriendScreensDrawNothingLoggedOutAndCachedListsAtOnce()
    {
        Environment.SetEnvironmentVariable("FB_GRAPH", null);
        Assert.True(Open<InvitableFriendsManager>().loadingScreen.activeSelf);
        Assert.Empty(Rows("InvitableFriendsPanel_ScrollView"));
        Assert.True(Open<LivesRequestManager>().loadingScreen.activeSelf);
        Assert.Empty(Rows("AskLivesPanel_ScrollView"));

        FacebookManager.Instance.SetInvitableFriends(new[] { new InvitableFriend { Id = "9" } }.ToList());
        FacebookManager.Instance.SetFriends(new[] { new Profile { Id = "8" } }.ToList());
        // There is no Engine.Run here, so the rows checked next must exist straight after Start,
        // drawn from the cached lists.
        Engine.Start(Example.Build("InvitableFriendsManager"));
        Assert.Equal("UserId9", Rows("InvitableFriendsPanel_ScrollView").Single().name);
        Engine.Start(Example.Build("LivesRequestManager"));
        Assert.Equal("UserId8", Rows("AskLivesPanel_ScrollView").Single().name);
    }

    [Fact]
    public void GraphErrorsAreLogged()
    {
        // The graph holds "me" but no "invitable_friends" or "app", so FB.API answers "Unknown
        // path " followed by the path.
        UseGraph("{\"access_token\": \"t\", \"me\": {\"id\": \"1\"}}");
        Open<InvitableFriendsManager>();
        Open<LeaderboardManager>();
        Assert.Contains("Error: Unknown path /me/invitable_friends", log.ToString());
        Assert.Contains("Error: Unknown path /app/scores", log.ToString());
    }

    [Fact]
    public void FriendScreensDrawAnswersSlowerThanTheirWait()
    {
        // Twelve seconds on the virtual clock is about 720 frames of 1/60 s each, and no real time
        // passes.
        Environment.SetEnvironmentVariable("FB_LATENCY", "12");
        Open<InvitableFriendsManager>();
        Assert.Equal(3, Rows("InvitableFriendsPanel_ScrollView").Length);
        Open<LeaderboardManager>();
        Assert.Equal(3, Rows("Panel_ScrollView").Length);
        Open<LivesRequestManager>();
        Assert.Equal(3, Rows("AskLivesPanel_ScrollView").Length);
    }

    [Fact]
    public void LeaderboardShowsRankNameScoreAndPicture()
    {
        Open<LeaderboardManager>();
        GameObject[] rows = Rows("Panel_ScrollView");
        Assert.Equal(new[] { "Entry1", "Entry2", "Entry3" }, rows.Select(r => r.name));
        // GetComponentsInChildren goes depth first in child order. The Picture child has no Text,
        // so the texts come out as Rank, Name, Score.
        Assert.Equal(new[] { "2", "Ada Lane", "95" }, rows[1].GetComponentsInChildren<Text>().Select(t => t.text));
        Texture2D picture = rows[1].GetComponentInChildren<Image>().sprite.texture;
        // FB.API names a picture texture after the user id and sizes it to the width and height in
        // the query.
        Assert.Equal(("100", 50, 50), (picture.name, picture.width, picture.height));
    }

    [Fact]
    public void AskLivesAsksExactlyTheFriendsSwitchedOn()
    {
        LivesRequestManager screen = Open<LivesRequestManager>();
        GameObject[] rows = Rows("AskLivesPanel_ScrollView");
        Assert.Equal(" Cleo Park", rows[1].GetComponentInChildren<Text>().text);
        Assert.Equal("202", rows[1].GetComponentInChildren<Image>().sprite.texture.name);
        // Example.Build creates these rows with their Select toggle off.
        Assert.All(rows, row => Assert.False(row.GetComponentInChildren<Toggle>().isOn));

        // UserId202 is clicked twice, on and then off again, so only 201 and 203 stay selected.
        foreach (string click in new[] { "UserId201", "UserId203", "UserId202", "UserId202", "AskLives" })
        {
            Example.Click(screen, click);
        }
        Request request = Assert.Single(FB.Requests);
        Assert.Equal(new[] { "201", "203" }, request.To);
        Assert.Equal(("Please give me a life to play the game next level?", OGActionType.ASKFOR, "YOUR_OBJECT_ID", "askforlife", "Ask a life from  friend"),
            (request.Message, request.ActionType.Value, request.ObjectId, request.Data, request.Title));
        // The AppRequest result serializes the request count and the recipients. The count is "1"
        // because FB.Requests was cleared.
        Assert.Contains("result{\"request\":\"1\",\"to\":[\"201\",\"203\"]}", log.ToString());
    }

    [Fact]
    public void MapShowsThePlayersNameAndPictureOnlyWhenLoggedIn()
    {
        MapManager map = Open<MapManager>();
        Assert.Equal("Ada Lane", map.nameText.text);
        // The texture is named after the URL WWW loaded, which includes the graph's access_token.
        Assert.Equal("https://graph.facebook.com/100/picture?access_token=example-token", map.userPic.sprite.texture.name);
        Assert.Equal((50f, 50f), (map.userPic.sprite.rect.width, map.userPic.sprite.rect.height));

        Environment.SetEnvironmentVariable("FB_GRAPH", null);
        map = Open<MapManager>();
        Assert.Null(map.nameText.text);
        Assert.Null(map.userPic.sprite);
    }

    [Fact]
    public void GemsAndOpenLevelGoToPlayFabLoggedInAndToPlayerPrefsOtherwise()
    {
        PersistenceManager.SetGem(7);
        PersistenceManager.SetOpenLevel(3);
        // When logged in, the values go into PlayFab user data as strings under "gems" and
        // "OpenLevel".
        Assert.Equal(("7", "3"), (PlayFabClientAPI.UserData["gems"], PlayFabClientAPI.UserData["OpenLevel"]));

        Environment.SetEnvironmentVariable("FB_GRAPH", null);
        // Save rewrites this file with every PlayerPrefs value set so far.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
        PersistenceManager.SetGem(9);
        PersistenceManager.SetOpenLevel(4);
        Assert.Equal("{\"Gems\":9,\"OpenLevel\":4}", File.ReadAllText(PlayerPrefs.FilePath));
    }
}
