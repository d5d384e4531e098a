/*
 * Lets the player pick friends and send them a Facebook app request asking for a life. The friend
 * list comes from the FacebookManager cache, or else from a request that also fetches 50x50
 * pictures and draws the rows after ten seconds. Each row is drawn under
 * "AskLivesPanel_ScrollView", and its toggle adds or removes its id in friend_ids. That list
 * starts empty here and fills only through the toggles, and AskLives sends to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook;
using Facebook.MiniJSON;
using Facebook.Unity;

public class LivesRequestManager : MonoBehaviour
{

    private List<Profile> mFriends;
    private GameObject instantiatedEntry;

    int entrycount = 0;
    public GameObject prefabEntry = null;

    List<string> friend_ids = new List<string>();

    public GameObject loadingScreen;

    private void Start()
    {
        // A cached list is drawn at once, and its pictures are whatever were stored with it.
        mFriends = FacebookManager.Instance.Friends;
        if (mFriends != null)
        {
            LoadFriends();
        }
        else
        {

            CallFriends();
        }
    }

    private void CallFriends()
    {
        Debug.Log("CallFriends");
        // When not logged in, nothing is requested, and the loading screen stays active.
        if (FacebookManager.Instance.LoggedIn)
        {
           
            FacebookManager.Instance.RequestFriends((friends) =>
            {
                mFriends = friends;
                foreach (Profile friend in mFriends)
                {

                    // get picture friend entry
                    Profile friendEntry = friend;
                    // A failed picture request is ignored, and that friend's Picture stays unset.
                    FacebookManager.Instance.RequestPicture(friend.Id, 50, 50, false, (texture) =>
                    {
                        friendEntry.Picture = texture;
                    }, (reason) =>
                    {
                    });
                }
                // A fixed ten-second wait for the pictures before the list is drawn.
                StartCoroutine("PopulateUI");

            }, (reason) =>
            {
                Debug.LogError(reason);
}); 
        }
    }

    private IEnumerator PopulateUI()
    {
        Debug.Log("PopulateUI");

        yield return new WaitForSeconds(10f);
        LoadFriends();
    }
    private void LoadFriends()
    {
        Debug.Log("LoadFriends");

        if (mFriends != null)
        {
            // Caches the list on FacebookManager so the next Start skips the request and the wait.
            FacebookManager.Instance.SetFriends(mFriends);
            loadingScreen.gameObject.SetActive(false);
            foreach (Profile entry in mFriends)
            {

                instantiatedEntry = Instantiate(prefabEntry, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                // GameObject.Find runs for every row and needs an active object with this name.
                // SetParent with false keeps the prefab's local layout.
                instantiatedEntry.transform.SetParent(GameObject.Find("AskLivesPanel_ScrollView").transform, false);

                

                Image imgs = instantiatedEntry.GetComponentInChildren<Image>();
                // Uses a fixed 50x50 rect, the requested picture size.
                imgs.sprite = Sprite.Create(entry.Picture, new Rect(0, 0, 50, 50), new Vector2(0.5f, 0.5f));

                Text entryText = instantiatedEntry.GetComponentInChildren<Text>();
                // Starts with a space, then the first and last names separated by a space.
                entryText.text = " " + entry.FirstName + " " + entry.LastName;
                instantiatedEntry.name = "UserId" + entry.Id;

                Toggle toggleInvite = instantiatedEntry.GetComponentInChildren<Toggle>();
                string toggleId = entry.Id;
                // toggleId and toggleInvite are declared inside the loop, so each listener sees
                // its own row.
                toggleInvite.onValueChanged.AddListener((isOn) => { ToggleClicked(toggleId, toggleInvite); });

            }
        }
        else
        {
            Debug.LogError("Friends still not loaded from FB servers. Edit WaitForSeconds above to longer period.");
        }
    }

    public void AskLives()
    {

      Debug.Log("Ask lives from your friends...");

        string joinedIds = string.Join(",", friend_ids.ToArray());
        Debug.Log("friend_ids:" + joinedIds);

        string[] arrayIds = friend_ids.ToArray();
        // Each selected id is also printed to the console, one per line.
        foreach(string id in arrayIds)
        {
            print(id);
        }

        string objectId = "YOUR_OBJECT_ID";
        // The arguments are the message, the ask-for action, the object id, the recipients, the
        // "askforlife" data string and the dialog title.
        FB.AppRequest("Please give me a life to play the game next level?",
         OGActionType.ASKFOR,
         objectId,
         arrayIds,
        "askforlife",
       "Ask a life from  friend" , delegate (IAppRequestResult result) {
           // Success is logged only when there is no error and the dialog was not cancelled. The
           // raw result is logged either way.
           if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
             Debug.Log("askfor live request sent !");
           Debug.Log("result" + result.RawResult);

        });



    }

    public void ToggleClicked(string value, Toggle toggle)
    {
        Debug.Log("ToggleClicked entry.Id :" + value);

        bool isOn = toggle.isOn;
        // Switching on adds the id again even if it is already present, while switching off
        // removes one occurrence.
        if (isOn)
        {
            Debug.Log("toggleId:" + value + " isOn");
            friend_ids.Add(value);
        }
        else
        {
            Debug.Log("toggleId:" + value + " isOff");
            friend_ids.Remove(value);
        }
        string joinedIds = string.Join(",", friend_ids.ToArray());
        Debug.Log("friend_ids:" + joinedIds);
     
    }

    public void RewardingSender()
    {
     
    }
}
