/*
 * Shows the player's full name and Facebook profile picture. Start asks FacebookManager for the
 * player's info. On success it sets the name text and starts a coroutine that downloads the
 * picture from the Graph API using the current access token. A failed info request leaves both
 * unchanged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

using Facebook;
using Facebook.Unity;

public class MapManager : MonoBehaviour
{
   
    public Text nameText;
    

    protected string fbName;
    protected Texture2D profilePic;
    public Image userPic;

	// Use this for initialization

	void Start () {

        FacebookManager.Instance.RequestPlayerInfo((profile) => 
            {

               
                Debug.Log("name: " + profile.FirstName + " " + profile.LastName);
                fbName = profile.FirstName + " " + profile.LastName;
                nameText.text = fbName;

                StartCoroutine(DisplayProfilePicture());

            }, (reason) => 
            {
            });

		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    IEnumerator DisplayProfilePicture()
    {


        Debug.Log("DisplayProfilePicture");
        // Checks the SDK's own login state, so nothing is downloaded when FB reports no session.
        if (FB.IsLoggedIn)
        {
            string url = "https://graph.facebook.com/" + AccessToken.CurrentAccessToken.UserId + "/picture";
            url = url + "?access_token=" + AccessToken.CurrentAccessToken.TokenString;
            
             WWW www = new WWW(url);


            yield return www;
            profilePic = www.texture;
            www.Dispose();

            // Cuts the lower-left 50x50 region of the downloaded texture, with the pivot at the
            // bottom-left corner.
            userPic.sprite = Sprite.Create(profilePic, new Rect(0, 0, 50, 50), new Vector2(0, 0));



        }
    }
}
