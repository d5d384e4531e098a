/*
 * Fetches leaderboard scores when logged in and numbers the entries. It then requests each
 * player's 50x50 picture. Five seconds later it draws one row per entry under "Panel_ScrollView",
 * showing rank, name, score and picture. When not logged in, nothing happens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook;
using Facebook.MiniJSON;

public class LeaderboardManager : MonoBehaviour {

    private List<LeaderboardEntry> mLeaderboard;
    private GameObject instantiatedEntry;

    int entrycount = 0;
    public GameObject prefabEntry = null;

    private void Start()
    {
        CallLeaderboard();
    }

    private void CallLeaderboard()
    {

        Debug.Log("CallLeaderboard");
        if (FacebookManager.Instance.LoggedIn)
        {

            FacebookManager.Instance.RequestScores((leaderboard) =>
            {

                foreach (LeaderboardEntry entry in leaderboard)
                {
                   // entrycount is a field that is never reset, so RankLoc is zero-based and
                   // continues from any earlier count.
                   entry.RankLoc = entrycount;
                   
                   entrycount++;
                }

                mLeaderboard = leaderboard;

                foreach (LeaderboardEntry entry in mLeaderboard)
                {
                    // get picture friend entry
                    LeaderboardEntry lbEntry = entry;
                    // A failed picture request is ignored, and that entry's Picture stays as it
                    // was.
                    FacebookManager.Instance.RequestPicture(entry.Id, 50, 50, false, (texture) =>
                    {
                        lbEntry.Picture = texture;
                    }, (reason) =>
                    {
                    });

                }
                // Five seconds after the scores arrive, LoadEntries uses whatever pictures have
                // arrived.
                StartCoroutine("LoadEntries");

            }, (reason) =>
            {
                Debug.LogError(reason);
            });
        }
    }

    IEnumerator LoadEntries()
    {
        yield return new WaitForSeconds(5);

        if (mLeaderboard != null)
        {
            int rank = 0;
            foreach (LeaderboardEntry entry in mLeaderboard)
            {
                // The displayed rank is one-based: the first entry shows 1 while its RankLoc is 0.
                rank++;
                instantiatedEntry = Instantiate(prefabEntry, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                instantiatedEntry.transform.SetParent(GameObject.Find("Panel_ScrollView").transform, false);
                // Indices 0, 1 and 2 follow the child order in the prefab: rank, name and score.
                // The prefab needs at least three Text components.
                Text[] EntryText = instantiatedEntry.GetComponentsInChildren<Text>();
                Image imgs = instantiatedEntry.GetComponentInChildren<Image>();
                // The fixed 50x50 rect matches the requested picture size. An entry whose picture
                // never arrived leaves Picture unset for Sprite.Create.
                imgs.sprite = Sprite.Create(entry.Picture, new Rect(0, 0, 50, 50), new Vector2(0.5f, 0.5f));

                EntryText[0].text = string.Empty + rank.ToString();                
                EntryText[1].text = string.Empty + entry.Name;
                EntryText[2].text = string.Empty + entry.Score.ToString();
                instantiatedEntry.name = "Entry" + rank;
            }
        }
        else
        {
            Debug.LogError("leaderboard still not loaded from FB servers. Edit WaitForSeconds above to longer period.");
        }
    }
}
