/*
 * Wraps the Facebook Unity SDK as a singleton. Awake starts the SDK, and LoginFB and GetFriends
 * send asynchronous requests whose answers arrive in the private callbacks. Those callbacks update
 * shared state (the login-pending flag and the cached friend list) and then raise FBLoginCallback
 * or FBFriendListFetched. GetFriends does nothing until a login has succeeded. FindFriendName can
 * only find names after a successful friend fetch has filled the cache.
 */
using UnityEngine;
using System.Collections.Generic;

using Facebook.Unity;

public class FBManager : MonoSingleton<FBManager> 
{
    /// <summary>
    /// Listeners receive the token string on success and an empty string on failure, never null.
    /// </summary>
    public delegate void FBManagerLoginDelegate(bool success, string accessToken);
    /// <summary>
    /// On success listeners get the cached list itself, which the next fetch clears and refills in
    /// place. On failure they get null.
    /// </summary>
    public delegate void FBManagerFriendDelegate(bool success, List<FBFriend> friendList);

    public event FBManagerLoginDelegate FBLoginCallback;
    public event FBManagerFriendDelegate FBFriendListFetched;

    private string m_userId;    
    /// <summary>
    /// True from the moment a login request is sent until LoginCallback runs, whatever the outcome.
    /// </summary>
    private bool m_isLogging;
    /// <summary>
    /// The same list object is returned by FriendList and passed to listeners, so holders see every
    /// later refresh.
    /// </summary>
    private List<FBFriend> m_friendList;

    /// <summary>
    /// Passed unchanged to LogInWithReadPermissions. It is public, so it can be edited before
    /// LoginFB is called.
    /// </summary>
    public List<string> m_readPermissions = new List<string>()
    {
        "public_profile",
        "email",
        "user_friends",
    };

    protected override void Awake()
    {
        base.Awake();

        // Created here so FriendList and FindFriendName never see null, even before any fetch.
        m_friendList = new List<FBFriend>();
        // FB.Init is asynchronous, so app activation waits for InitCallback. An
        // already-initialized SDK is activated at once.
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, null);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    public bool IsLoggedIn
    {
        get { return FB.IsLoggedIn; }
    }
    public bool IsLogging
    {
        get { return m_isLogging; }
    }
    public AccessToken AccessToken
    {
        get { return AccessToken.CurrentAccessToken; }
    }
    public List<FBFriend> FriendList
    {
        get { return m_friendList; }
    }

    public void LoginFB()
    {
        // When a user is already logged in, no request is made and FBLoginCallback is not raised.
        if (!FB.IsLoggedIn)
        {
            m_isLogging = true;
            FB.LogInWithReadPermissions(m_readPermissions, LoginCallback);
        }
        else
        {
            Debug.Log("FB User already logged in.");
        }
    }
    public void GetFriends()
    {
        // When not logged in, no request is sent and FBFriendListFetched is not raised either.
        if (FB.IsLoggedIn)
        {
            FB.API("me/friends", HttpMethod.GET, GetFriendCallback);
        }
    }
    public void LogoutFB()
    {        
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
            Debug.Log("FB User logged out.");
        }
    }
    
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            Debug.Log("FB successfully initialized");
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }
    private void LoginCallback(ILoginResult result)
    {
        bool success = true;
        m_isLogging = false;

        // A null, cancelled or errored result all count as failure. The token is read only after
        // these checks.
        if (result == null || result.Cancelled || result.Error != null)
        {
            success = false;
        }

        string accessToken = string.Empty;
        if (success)
        {
            accessToken = result.AccessToken.TokenString;
            Debug.Log("Successfully logged in FB");
        }
        else
        {
            Debug.Log("Failed to logged in!");            
        }

        if (FBLoginCallback != null)
        {
            FBLoginCallback(success, accessToken);
        }
    }
    private void GetFriendCallback(IGraphResult result)
    {
        if (result.Error == null)
        {
            // The cache is cleared only on success, so a failed fetch leaves the previous list
            // intact.
            m_friendList.Clear();
            var responses = result.ResultDictionary;
            var dataList = responses["data"] as List<object>;

            for (int i = 0; i < dataList.Count; i++)
            {
                // Each entry in "data" is read as a dictionary holding string "id" and "name"
                // values.
                Dictionary<string, object> dictionary = dataList[i] as Dictionary<string, object>;
                string id = (string)dictionary["id"];
                string name = (string)dictionary["name"];

                FBFriend friend = new FBFriend(name, id);
                m_friendList.Add(friend);
            }

            if (FBFriendListFetched != null)
            {
                FBFriendListFetched(true, m_friendList);
            }

            Debug.Log("Friend list fetched: " + dataList.Count);
        }
        else
        {
            if (FBFriendListFetched != null)
            {
                FBFriendListFetched(false, null);
            }
            Debug.Log(result.Error);
        }
    }

    public string FindFriendName(string fbId)
    {
        // Linear search with ordinal string equality. It returns null and logs a warning when the
        // id is absent, including when no fetch has happened yet.
        for (int i=0; i<m_friendList.Count; i++)
        {
            if (m_friendList[i].FBID == fbId)            
            {
                return m_friendList[i].Name;
            }
        }

        Debug.LogWarning(fbId + " not found in friend list");
        return null;
    }
}
