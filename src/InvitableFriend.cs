using UnityEngine;

/// <summary>
/// A friend who doesn't play yet and can be invited, with the URL of the friend's picture.
/// </summary>
public class InvitableFriend
{
    public string Id;
    public string Name;
    public string PictureURL;
    public Texture2D Picture;
}
