// Stand-in for the Facebook sign-in plugin (SA_Singleton, SPFacebook, FB_UserInfo, FB_AppRequestResult,
// FB_ProfileImageSize). There is no Facebook here: a login reads the signed-in user and the friend lists from
// the text file the setting FACEBOOK_STANDIN_FILE names, one "user|friend|invitable <id> <name>" a line; with no
// such file the login fails. An app request to ids on those lists succeeds and names them; other ids fail.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum FB_ProfileImageSize
{
    small,
    normal
}

public class FB_UserInfo
{
    public string Id;
    public string Name;

    /// <summary>A blank placeholder picture named after the user.</summary>
    public Texture2D GetProfileImage(FB_ProfileImageSize size)
    {
        Texture2D picture = new Texture2D();
        picture.name = Id + "_" + size;
        return picture;
    }
}

public class FB_AppRequestResult
{
    public bool IsSucceeded;
    public string ReuqestId = "";
    public List<string> Recipients = new List<string>();
    public string RawData = "";
    public string Error = "";

    public bool IsFailed
    {
        get { return !IsSucceeded; }
    }
}

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }
}

public class SPFacebook : SA_Singleton<SPFacebook>
{
    public static event Action<FB_AppRequestResult> OnAppRequestCompleteAction = delegate { };

    public bool IsLoggedIn;
    public FB_UserInfo userInfo;
    public List<FB_UserInfo> friendsList = new List<FB_UserInfo>();
    public List<FB_UserInfo> InvitableFriendsList = new List<FB_UserInfo>();
    public int shareCount;
    int requestCount;

    /// <summary>The users of one kind ("user", "friend" or "invitable") in the stand-in's file.</summary>
    static List<FB_UserInfo> Entries(string kind)
    {
        List<FB_UserInfo> users = new List<FB_UserInfo>();
        string path = Environment.GetEnvironmentVariable("FACEBOOK_STANDIN_FILE");
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return users;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] parts = line.Trim().Split(new char[] { ' ' }, 3);
            if (parts.Length == 3 && parts[0] == kind) users.Add(new FB_UserInfo { Id = parts[1], Name = parts[2] });
        }
        return users;
    }

    public void Login()
    {
        IsLoggedIn = Entries("user").Count > 0;
    }

    public void LoadUserData()
    {
        List<FB_UserInfo> users = IsLoggedIn ? Entries("user") : new List<FB_UserInfo>();
        userInfo = users.Count > 0 ? users[0] : null;
    }

    public void LoadFrientdsInfo(int limit)
    {
        friendsList = IsLoggedIn ? Entries("friend") : new List<FB_UserInfo>();
    }

    public void LoadInvitableFrientdsInfo(int limit)
    {
        InvitableFriendsList = IsLoggedIn ? Entries("invitable") : new List<FB_UserInfo>();
    }

    public void AppRequest(string message, string[] to)
    {
        FB_AppRequestResult result = new FB_AppRequestResult();
        List<string> known = new List<string>();
        foreach (FB_UserInfo user in Entries("friend")) known.Add(user.Id);
        foreach (FB_UserInfo user in Entries("invitable")) known.Add(user.Id);
        result.IsSucceeded = IsLoggedIn && to.Length > 0 && Array.TrueForAll(to, known.Contains);
        if (result.IsSucceeded)
        {
            result.ReuqestId = (++requestCount).ToString();
            result.Recipients.AddRange(to);
            result.RawData = "{\"request\":\"" + result.ReuqestId + "\",\"to\":\"" + string.Join(",", to) + "\"}";
        }
        else
        {
            result.Error = IsLoggedIn ? "unknown recipient" : "not logged in";
        }
        OnAppRequestCompleteAction(result);
    }

    public void FeedShare(string link, string name, string caption, string description)
    {
        if (IsLoggedIn) shareCount++;
    }
}
