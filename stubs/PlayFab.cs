// Stand-in for PlayFab's client SDK and the game's PlayFab server: keeps the player's data in memory.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab.ClientModels
{
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }
}

namespace PlayFab
{
    public class PlayFabError { public Dictionary<string, List<string>> ErrorDetails; }

    public static class PlayFabClientAPI
    {
        /// <summary>The player data that the server keeps.</summary>
        public static Dictionary<string, string> UserData = new Dictionary<string, string>();

        /// <summary>Merges the request's Data into the player data.</summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            foreach (var pair in request.Data) UserData[pair.Key] = pair.Value;
            resultCallback(new UpdateUserDataResult());
        }
    }
}
