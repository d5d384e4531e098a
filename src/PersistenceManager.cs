/*
 * Saves the player's gem count and opened level. When FacebookManager reports a login, the values
 * go to PlayFab user data; otherwise they go to PlayerPrefs. The PlayFab calls return before they
 * finish, and their results or errors are only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;


public class PersistenceManager : MonoBehaviour {



    #region master properties

    public static string PlayFabId;
    static int gems = 5;
    
    #endregion

    public static void SetGem(int gems)
    {

        if (FacebookManager.Instance.LoggedIn)
        {

            Debug.Log("Updating player gems");

            // PlayFab stores the value as a string under "gems", while the local store uses the
            // integer key "Gems". The remote and local values are kept separately.
            var request = new UpdateUserDataRequest()
            {
                Data = new Dictionary<string, string>()
            {
                {"gems", gems.ToString()}
            }
            };
            PlayFabClientAPI.UpdateUserData(request,
                result => { Debug.Log("Successfully updated user data"); },
                error => { Debug.Log("Got error setting user data"); Debug.Log(error.ErrorDetails); },
                null);



        }
        else {

            // Save writes the preferences to disk at once instead of waiting for the application
            // to quit.
            PlayerPrefs.SetInt("Gems", gems);
            PlayerPrefs.Save();
        }
    }

    public static void SetOpenLevel(int level)
    {

        if (FacebookManager.Instance.LoggedIn)
        {
            Debug.Log("Updating opened level");

            // The level is stored as a string under "OpenLevel", the same key name used for
            // PlayerPrefs.
            var request = new UpdateUserDataRequest()
            {
                Data = new Dictionary<string, string>()
            {
                {"OpenLevel", level.ToString()}
            }
            };
            PlayFabClientAPI.UpdateUserData(request,
                result => { Debug.Log("Successfully updated opened level"); },
                error => { Debug.Log("Got error setting user data"); Debug.Log(error.ErrorDetails); },
                null);
        }
        else {
            PlayerPrefs.SetInt("OpenLevel", level);
            PlayerPrefs.Save();
        }
    }
}
