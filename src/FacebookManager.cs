/*
 * Wraps FB.API and FB.AppRequest in success and failure callbacks and turns the Graph's JSON into
 * Profile, InvitableFriend and LeaderboardEntry objects. Every graph read goes through Ask, which
 * chooses the callback by whether result.Error is empty. Query also parses RawResult with MiniJSON
 * into dictionaries. Data then takes the "data" list of a page. Answers arrive on a later engine
 * frame, never during the call. Friends and InvitableFriends start as null and change only through
 * their setters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;

/// <summary>
/// Asks the Graph API for the player, friends, invitable friends, scores and pictures, sends app
/// requests, and keeps the friend lists that the screens have loaded.
/// </summary>
public class FacebookManager
{
    /// <summary>
    /// This one shared instance keeps its lists across scenes, which is why the tests set both
    /// lists back to null before each run.
    /// </summary>
    public static readonly FacebookManager Instance = new FacebookManager();

    /// <summary>
    /// Reads FB.IsLoggedIn on every access; nothing is cached here.
    /// </summary>
    public bool LoggedIn { get { return FB.IsLoggedIn; } }

    public List<Profile> Friends { get; private set; }
    public List<InvitableFriend> InvitableFriends { get; private set; }

    public void SetFriends(List<Profile> friends)
    {
        Friends = friends;
    }

    public void SetInvitableFriends(List<InvitableFriend> invitableFriends)
    {
        InvitableFriends = invitableFriends;
    }

    public void RequestPlayerInfo(Action<Profile> onSuccess, Action<string> onFailure)
    {
        // ToProfile indexes the dictionary directly, so a user object without first_name or
        // last_name throws KeyNotFoundException inside the callback.
        Query("/me?fields=id,first_name,last_name", (me) => onSuccess(ToProfile(me)), onFailure);
    }

    public void RequestFriends(Action<List<Profile>> onSuccess, Action<string> onFailure)
    {
        Query("/me/friends?fields=id,first_name,last_name", (friends) => onSuccess(Data(friends).ConvertAll(ToProfile)), onFailure);
    }

    public void GetInvitableFriends(Action<List<InvitableFriend>> onSuccess, Action<string> onFailure)
    {
        Query("/me/invitable_friends?fields=id,name,picture", (friends) => onSuccess(Data(friends).ConvertAll((friend) =>
        {
            // The Graph nests the URL two levels down, as {"picture":{"data":{"url":...}}}, and
            // each cast follows one of those levels.
            var picture = (Dictionary<string, object>)((Dictionary<string, object>)friend["picture"])["data"];
            return new InvitableFriend { Id = (string)friend["id"], Name = (string)friend["name"], PictureURL = (string)picture["url"] };
        })), onFailure);
    }

    /// <summary>
    /// Entries come in the graph's order; RankLoc is left for the caller to set.
    /// </summary>
    public void RequestScores(Action<List<LeaderboardEntry>> onSuccess, Action<string> onFailure)
    {
        // MiniJSON gives a whole score as long and a fractional one as double, and Convert.ToInt32
        // accepts either. A value beyond int range throws OverflowException.
        Query("/app/scores?fields=score,user", (scores) => onSuccess(Data(scores).ConvertAll((score) =>
        {
            var user = (Dictionary<string, object>)score["user"];
            return new LeaderboardEntry { Id = (string)user["id"], Name = (string)user["name"], Score = Convert.ToInt32(score["score"]) };
        })), onFailure);
    }

    public void RequestPicture(string id, int width, int height, bool square, Action<Texture2D> onSuccess, Action<string> onFailure)
    {
        // For id "100", 50 by 50 and square this gives
        // "/100/picture?type=square&width=50&height=50".
        string query = "/" + id + "/picture?type=" + (square ? "square" : "normal") + "&width=" + width + "&height=" + height;
        // Uses Ask rather than Query because the answer is a texture, not JSON to parse.
        Ask(query, (result) => onSuccess(result.Texture), onFailure);
    }

    /// <summary>
    /// onSuccess is called only when the request comes back without error and not cancelled.
    /// </summary>
    public void InviteFriends(string message, string title, string[] ids, Action onSuccess)
    {
        FB.AppRequest(message, to: ids, title: title, callback: (result) =>
        {
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                onSuccess();
            }
        });
    }

    private void Query(string query, Action<Dictionary<string, object>> onSuccess, Action<string> onFailure)
    {
        // The cast assumes the JSON root is an object, so an array root throws
        // InvalidCastException.
        Ask(query, (result) => onSuccess((Dictionary<string, object>)Json.Deserialize(result.RawResult)), onFailure);
    }

    /// <summary>
    /// Asks the Graph API; onFailure gets the error the graph answers.
    /// </summary>
    private void Ask(string query, Action<IGraphResult> onSuccess, Action<string> onFailure)
    {
        // FB.API first yields a WaitForSeconds, so this callback runs on a later Engine.Run frame
        // and never during the call.
        FB.API(query, HttpMethod.GET, (result) =>
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                onSuccess(result);
            }
            else
            {
                onFailure(result.Error);
            }
        });
    }

    private static List<Dictionary<string, object>> Data(Dictionary<string, object> page)
    {
        // A page without "data" throws KeyNotFoundException. An empty list gives an empty result,
        // and the order is kept.
        return ((List<object>)page["data"]).ConvertAll((item) => (Dictionary<string, object>)item);
    }

    private static Profile ToProfile(Dictionary<string, object> user)
    {
        // Picture is left null for the caller to load.
        return new Profile { Id = (string)user["id"], FirstName = (string)user["first_name"], LastName = (string)user["last_name"] };
    }
}
