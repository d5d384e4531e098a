// The host's part, in place of a Unity scene: for the screen named on the command line it builds the
// scene objects that the script names, adds the script, calls Start, runs the frames, prints what the
// screen shows, delivers each further argument as a click and prints the app requests that were sent.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

public static class Example
{
    public static void Main(string[] args)
    {
        if (args[0] == "PersistenceManager")
        {
            PersistenceManager.SetGem(int.Parse(args[1]));
            PersistenceManager.SetOpenLevel(int.Parse(args[2]));
            Console.WriteLine("PlayFab player data: " + JsonSerializer.Serialize(PlayFabClientAPI.UserData));
            Console.WriteLine("PlayerPrefs file " + PlayerPrefs.FilePath + ": " + (File.Exists(PlayerPrefs.FilePath) ? File.ReadAllText(PlayerPrefs.FilePath) : "none"));
            return;
        }
        MonoBehaviour script = Build(args[0]);
        Engine.Start(script);
        Engine.Run();
        Show(script.transform, "");
        foreach (string name in args.Skip(1))
        {
            Click(script, name);
        }
        foreach (Request request in FB.Requests)
        {
            Console.WriteLine("App request \"" + request.Message + "\" titled \"" + request.Title + "\" to " + string.Join(",", request.To)
                + " (action " + request.ActionType + ", object " + request.ObjectId + ", data " + request.Data + ")");
        }
    }

    /// <summary>
    /// A new scene for the screen: its script on a Canvas, with the panel, prefabs and parts it names.
    /// Prefabs are assets, not scene objects, so they sit under an inactive holder that Find skips.
    /// </summary>
    public static MonoBehaviour Build(string screen)
    {
        Engine.Reset();
        GameObject canvas = new GameObject("Canvas");
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        switch (screen)
        {
            case "InvitableFriendsManager":
                InvitableFriendsManager invite = canvas.AddComponent<InvitableFriendsManager>();
                Child("InvitableFriendsPanel_ScrollView", canvas);
                invite.prefabEntry = Row("FriendRow", prefabs, true, true, "Name");
                invite.prefabEntryNoPhoto = Row("FriendRowNoPhoto", prefabs, false, true, "Name");
                invite.toggleSelectAll = Child("SelectAll", canvas).AddComponent<Toggle>();
                invite.toggleSelectAll.isOn = true;
                invite.inviteFriendsButton = Child("InviteButton", canvas).AddComponent<Button>();
                invite.inviteFriendsButton.interactable = false;
                invite.loadingScreen = Child("LoadingScreen", canvas);
                return invite;
            case "LeaderboardManager":
                LeaderboardManager leaderboard = canvas.AddComponent<LeaderboardManager>();
                Child("Panel_ScrollView", canvas);
                leaderboard.prefabEntry = Row("EntryRow", prefabs, true, null, "Rank", "Name", "Score");
                return leaderboard;
            case "LivesRequestManager":
                LivesRequestManager lives = canvas.AddComponent<LivesRequestManager>();
                Child("AskLivesPanel_ScrollView", canvas);
                lives.prefabEntry = Row("FriendRow", prefabs, true, false, "Name");
                lives.loadingScreen = Child("LoadingScreen", canvas);
                return lives;
            case "MapManager":
                MapManager map = canvas.AddComponent<MapManager>();
                map.nameText = Child("NameText", canvas).AddComponent<Text>();
                map.userPic = Child("UserPic", canvas).AddComponent<Image>();
                return map;
            default:
                throw new ArgumentException("Unknown screen " + screen);
        }
    }

    /// <summary>
    /// A click on an object with a Toggle flips it; any other name runs that public method of the
    /// script, as a button of the scene would. Then the frames run.
    /// </summary>
    public static void Click(MonoBehaviour script, string name)
    {
        GameObject target = GameObject.Find(name);
        Toggle toggle = target == null ? null : target.GetComponentInChildren<Toggle>();
        if (toggle != null)
        {
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            script.GetType().GetMethod(name).Invoke(script, null);
        }
        Engine.Run();
    }

    static GameObject Row(string name, GameObject prefabs, bool photo, bool? toggleOn, params string[] texts)
    {
        GameObject row = Child(name, prefabs);
        if (photo)
        {
            Child("Picture", row).AddComponent<Image>();
        }
        foreach (string text in texts)
        {
            Child(text, row).AddComponent<Text>();
        }
        if (toggleOn != null)
        {
            Child("Select", row).AddComponent<Toggle>().isOn = toggleOn.Value;
        }
        return row;
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static void Show(Transform shown, string indent)
    {
        string line = indent + shown.gameObject.name + (shown.gameObject.activeSelf ? "" : " (hidden)");
        foreach (Component part in shown.gameObject.components)
        {
            line += part switch
            {
                Text text => " \"" + text.text + "\"",
                Image image => image.sprite == null ? " picture: none" : " picture: " + image.sprite.texture.name + " " + image.sprite.texture.width + "x" + image.sprite.texture.height,
                Toggle toggle => toggle.isOn ? " [on]" : " [off]",
                Button button => button.interactable ? " (interactable)" : " (not interactable)",
                _ => ""
            };
        }
        Console.WriteLine(line);
        foreach (Transform child in shown.children)
        {
            Show(child, indent + "  ");
        }
    }
}
