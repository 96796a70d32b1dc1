using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FriendsTests : GameTest, IDisposable
{
    readonly string facebookFile = Path.Combine(Path.GetTempPath(), "facebook-test-" + Guid.NewGuid() + ".txt");
    readonly StringWriter log = new StringWriter();
    readonly TextWriter error = Console.Error;

    public FriendsTests()
    {
        File.WriteAllText(facebookFile, "user 1 Me\nfriend 2 Ann\nfriend 3 Bob\ninvitable 4 Cat\n");
        Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FILE", facebookFile);
        Console.SetError(log);
    }

    /// <summary>
    /// The class lists IDisposable itself, so the interface calls this method rather than the base
    /// one, and it must end with base.Dispose.
    /// </summary>
    public new void Dispose()
    {
        Console.SetError(error);
        Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FILE", null);
        File.Delete(facebookFile);
        base.Dispose();
    }

    /// <summary>The shown rows of the friends panel: name and button label.</summary>
    static string[] Rows()
    {
        // A tenth of a second lets the panel fill its grid before the rows are read.
        RunSeconds(0.1f);
        return UI_FriendsUI.inter.friendsListGrid.GetComponentsInChildren<UI_FriendsUI_FriendObjectUI>()
            .Select(row => row.userName.text + " " + row.buttonLabel.text).ToArray();
    }

    [Fact]
    public void InviteListsTheFriendsAndAnInviteRowSendsTheRequest()
    {
        Player.Launch("Start");
        RunSeconds(1);
        Tap("facebookButton");
        Tap("startButton");
        RunSeconds(2);

        Tap("inviteButton");
        // Cat, id 4, is the only invitable entry; Ann and Bob, ids 2 and 3, are the friends.
        Assert.Equal(new[] { "Cat GIFT" }, Rows());
        Tap("friendsObject");
        Assert.Contains("\"to\":\"4\"", log.ToString());

        Player.Tap(UI_FriendsUI.inter.inviteButton.gameObject);
        Assert.Equal(new[] { "Ann INVITE", "Bob INVITE" }, Rows());
        Tap("friendsObject(Clone)");
        Assert.Contains("App request succeeded", log.ToString());
        Assert.Contains("\"to\":\"3\"", log.ToString());
    }

    [Fact]
    public void ShareLogsInFirstAndRequestsToUnknownIdsFailOnce()
    {
        Player.Launch("Level");
        RunSeconds(1);
        Tap("shareButton");
        Assert.Equal(1, SPFacebook.Instance.shareCount);

        List<FB_AppRequestResult> results = new List<FB_AppRequestResult>();
        // Id 99 is not in the file. The second invite passes no callback, and Single checks that
        // it adds no result.
        FacebookManger.inter.Invite(new[] { "99" }, results.Add);
        FacebookManger.inter.Invite(new[] { "2" }, null);
        Assert.True(Assert.Single(results).IsFailed);
    }
}
