using UnityEngine;

/// <summary>
/// A Facebook user: the signed-in player or one of the player's friends.
/// </summary>
public class Profile
{
    public string Id;
    public string FirstName;
    public string LastName;
    public Texture2D Picture;
}
