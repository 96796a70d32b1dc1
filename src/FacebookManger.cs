using UnityEngine;
using System;

/// <summary>
/// The game's side of the Facebook plugin: login with the player's data, the friend lists, app
/// requests and the default share. The Is...Loaded flags say which data SPFacebook holds.
/// </summary>
public class FacebookManger : MonoBehaviour {
	public int friendsLimit = 100;
	public string inviteMessage = "Come and play with me!";
	public string shareLink = "";
	public string shareName = "";
	public string shareCaption = "";
	public string shareDescription = "";

	private static FacebookManger _inter;
	public static FacebookManger inter{
		get{
			if (_inter == null) {
				GameObject obj = new GameObject("FacebookManger");
				DontDestroyOnLoad(obj);
				_inter = obj.AddComponent<FacebookManger>();
			}
			return _inter;
		}
	}

	bool isFrindsInfoLoaded = false;
	bool isInvitabFrindsInfoLoaded = false;

	public static bool IsUserInfoLoaded{
		get{return SPFacebook.Instance.IsLoggedIn && SPFacebook.Instance.userInfo != null;}
	}
	public static bool IsFrindsInfoLoaded{
		get{return inter.isFrindsInfoLoaded;}
	}
	public static bool IsInvitabFrindsInfoLoaded{
		get{return inter.isInvitabFrindsInfoLoaded;}
	}

	/// <summary>
	/// Logs in, if not yet, and then loads the player's data.
	/// </summary>
	public void Connect(){
		if (!SPFacebook.Instance.IsLoggedIn) {
			SPFacebook.Instance.Login();
		}
		if (SPFacebook.Instance.IsLoggedIn) {
			SPFacebook.Instance.LoadUserData();
		}
	}

	public void LoadFriends(){
		if (SPFacebook.Instance.IsLoggedIn) {
			SPFacebook.Instance.LoadFrientdsInfo(friendsLimit);
			isFrindsInfoLoaded = true;
		}
	}

	public void LoadInviteFriends(){
		if (SPFacebook.Instance.IsLoggedIn) {
			SPFacebook.Instance.LoadInvitableFrientdsInfo(friendsLimit);
			isInvitabFrindsInfoLoaded = true;
		}
	}

	/// <summary>
	/// Sends an app request to the ids; onComplete gets this request's result once.
	/// </summary>
	public void Invite(string[] ids, Action<FB_AppRequestResult> onComplete){
		Action<FB_AppRequestResult> onResult = null;
		onResult = delegate(FB_AppRequestResult result) {
			SPFacebook.OnAppRequestCompleteAction -= onResult;
			if (onComplete != null) {
				onComplete(result);
			}
		};
		SPFacebook.OnAppRequestCompleteAction += onResult;
		SPFacebook.Instance.AppRequest(inviteMessage, ids);
	}

	/// <summary>
	/// Shares the game's default post, logging in first when needed.
	/// </summary>
	public void DefulShare(){
		Connect();
		if (SPFacebook.Instance.IsLoggedIn) {
			SPFacebook.Instance.FeedShare(shareLink, shareName, shareCaption, shareDescription);
		}
	}
}
