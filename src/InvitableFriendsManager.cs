/*
 * Builds a scrollable list of friends who can be invited, each row with a name, an optional photo
 * and a toggle, and sends invitations to the selected ids. Start reuses the list cached on
 * FacebookManager when there is one; otherwise it requests the list. When the list arrives, photo
 * downloads start, and after a fixed wait the rows are drawn and the list is cached back on
 * FacebookManager. friend_ids is the shared selection: it is filled with every drawn id, the row
 * and select-all toggles edit it, and Invite sends it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook;
using Facebook.MiniJSON;

public class InvitableFriendsManager : MonoBehaviour
{

    delegate void LoadPictureCallback(Texture2D texture);

    /// <summary>
    /// Stays null until FacebookManager supplies the list, and LoadInvitableFriends draws nothing
    /// while it is null.
    /// </summary>
    private List<InvitableFriend> mInvitableFriends;
    private GameObject instantiatedEntry;

    
    int entrycount = 0;
    public GameObject prefabEntry = null;
    public GameObject prefabEntryNoPhoto = null;
    public Toggle toggleSelectAll;
    public Button inviteFriendsButton;
    public GameObject loadingScreen;

    /// <summary>
    /// Picks both the row prefab and the wait length in PopulateUI, and decides whether pictures
    /// are downloaded at all.
    /// </summary>
    public bool showPhoto = true;

    /// <summary>
    /// A List, so it keeps duplicates, and Remove drops only the first match.
    /// </summary>
    List<string> friend_ids = new List<string>();

    private void Start()
    {
        // The listener ignores the passed bool, and ToggleSelectAllClicked reads
        // toggleSelectAll.isOn itself.
        toggleSelectAll.onValueChanged.AddListener((isOn) => { ToggleSelectAllClicked(); });
        mInvitableFriends = FacebookManager.Instance.InvitableFriends;
        if (mInvitableFriends != null)
        {
            LoadInvitableFriends();
           
           
        }else
        {
            CallInvitableFriends();
        }
    }

    private void CallInvitableFriends()
    {

        Debug.Log("CallInvitableFriends");

        // When not logged in, nothing is requested, and the loading screen stays active.
        if (FacebookManager.Instance.LoggedIn)
        {
           




            FacebookManager.Instance.GetInvitableFriends((invitableFriends) =>
            {
               
                mInvitableFriends = invitableFriends;

                foreach (InvitableFriend invitableFriend in mInvitableFriends)
                {

                    
                    // get picture friend entry
                    InvitableFriend friendEntry = invitableFriend;
                    // Each download writes its texture into the same entry object held in
                    // mInvitableFriends, so the rows show whichever pictures have finished by the
                    // time they are drawn.
                    if (showPhoto == true)
                    {

                        string pictureURL = invitableFriend.PictureURL;
                        LoadPictureURL(pictureURL, (Texture2D texture) =>
                        {
                            Debug.Log("pic url: " + pictureURL);
                            friendEntry.Picture = texture;

                        });
                    }
                }
                // Started by name, so PopulateUI must keep that exact name. Downloads are not
                // awaited, only the timer.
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

        if (showPhoto == true)
        {

            // With photos the rows appear ten seconds after the list arrives, and without them
            // after five. A picture that lands later is not shown.
            yield return new WaitForSeconds(10f);
        }
        else
        {

            yield return new WaitForSeconds(5f);
        }
        LoadInvitableFriends();
    }

    private void LoadInvitableFriends() {


        Debug.Log("LoadInvitableFriends");

        if (mInvitableFriends != null)
        {

            // Caching the list lets a later Start draw the rows at once, without waiting.
            FacebookManager.Instance.SetInvitableFriends(mInvitableFriends);
            loadingScreen.gameObject.SetActive(false);
            inviteFriendsButton.interactable = true;
            foreach (InvitableFriend entry in mInvitableFriends)
            {
                
                if (showPhoto == true)
                {
                    instantiatedEntry = Instantiate(prefabEntry, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                }else
                {
                    instantiatedEntry = Instantiate(prefabEntryNoPhoto, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                }

                // GameObject.Find runs for every row and needs an active object with this name.
                // SetParent with false keeps the prefab's local layout instead of its world
                // position.
                instantiatedEntry.transform.SetParent(GameObject.Find("InvitableFriendsPanel_ScrollView").transform, false);
                
              

                if (showPhoto == true)
                {


                    // Takes the first Image in the row, including one on the row root, so the
                    // prefab must have the photo Image first.
                    Image imgs = instantiatedEntry.GetComponentInChildren<Image>();
                    // The rect takes the whole picture, whatever its size; a picture not downloaded
                    // yet leaves no sprite.
                    imgs.sprite = entry.Picture == null ? null : Sprite.Create(entry.Picture, new Rect(0, 0, entry.Picture.width, entry.Picture.height), new Vector2(0.5f, 0.5f));
                }
                Text entryText = instantiatedEntry.GetComponentInChildren<Text>();
                // Prefixing string.Empty makes a null Name show as an empty label.
                entryText.text = string.Empty + entry.Name;
                instantiatedEntry.name = "UserId" + entry.Id;

                Toggle toggleInvite = instantiatedEntry.GetComponentInChildren<Toggle>();

                string toggleId = entry.Id;
                // Every drawn friend starts selected in friend_ids, whatever its toggle shows, so
                // Invite includes them until their toggles are switched off.
                friend_ids.Add(entry.Id);
                // toggleId and toggleInvite are declared inside the loop, so each listener
                // captures its own row's id and toggle.
                toggleInvite.onValueChanged.AddListener((isOn) => { ToggleClicked(toggleId,toggleInvite); });
               
            }
        }
        else
        {
            Debug.LogError("Invitable friends still not loaded from FB servers. Edit WaitForSeconds above to longer period.");
        }
    }

    public void Invite()
    {
        Debug.Log("Invite friends to play this game...");

        string joinedIds = string.Join(",", friend_ids.ToArray());
        Debug.Log("friend_ids:" + joinedIds);
       
        // Sends the whole friend_ids array. The success callback only logs.
        FacebookManager.Instance.InviteFriends("Come and play this exciting game!", "Select friends to invite.", friend_ids.ToArray() , () =>
        {
            Debug.Log("friends successfully invited!");
        });
    }

    public void ToggleClicked(string value,Toggle toggle)
    {
        Debug.Log("ToggleClicked entry.Id :" + value);

        // Switching on adds the id again even if it is already present. For example, [a,b] becomes
        // [a,b,a] when a is switched on, and then [b,a] when a is switched off.
        bool isOn = toggle.isOn;
        if (isOn)
        {
            Debug.Log("toggleId:"+value+" isOn");
            friend_ids.Add(value);
        }else
        {
            Debug.Log("toggleId:" + value + " isOff");
            friend_ids.Remove(value);
        }
        string joinedIds = string.Join(",", friend_ids.ToArray());
        Debug.Log("friend_ids:" + joinedIds);
        


    }

    public void ToggleSelectAllClicked()
    {

        bool isOn = toggleSelectAll.isOn;
        if (isOn)
        {
            Debug.Log("toggleSelectAll isOn");
        }
        else
        {
            Debug.Log("toggleSelectAll isOff");
        }

        GameObject myObject = GameObject.Find("InvitableFriendsPanel_ScrollView");
        // Setting isOn fires a row's onValueChanged only when the value changes, and that listener
        // then updates friend_ids through ToggleClicked.
        Toggle[] toggles = myObject.GetComponentsInChildren<Toggle>();
     
        foreach (var toggle in toggles)
        {
            if (isOn)
            {
                toggle.isOn = true;
            }else
            {
                toggle.isOn = false;
            }
        }
    }


    /// <summary>
    /// Always calls the callback, even when the download fails, in which case the callback gets the
    /// blank texture.
    /// </summary>
    IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
    {
        WWW www = new WWW(url);
        // The texture starts as a blank 64x64, which LoadImageIntoTexture replaces with the
        // downloaded image unless the download failed.
        Texture2D picTexture = new Texture2D(64, 64, TextureFormat.DXT1, false);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
            www.LoadImageIntoTexture(picTexture);
        www.Dispose();

        callback(picTexture);
    }
    void LoadPictureURL(string url, LoadPictureCallback callback)
    {
        // Runs on this component, so the download stops if the GameObject is deactivated or
        // destroyed.
        StartCoroutine(LoadPictureEnumerator(url, callback));
    }
}
