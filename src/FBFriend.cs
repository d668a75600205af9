/*
 * Pairs a display name with an ID; the constructor sets both fields.
 */
using UnityEngine;

public struct FBFriend {
    public string Name;
    public string FBID;

    public FBFriend(string name, string id) {
        Name = name;
        FBID = id;
    }
}
