/*
 * Facebook friends panel with two tabs, one for friends and one for invitable friends. It reuses
 * row objects from a pool, moving each row between a hidden list and a shown list. The static
 * inter is set in Awake, and Awake also deactivates the panel, so callers open it through Show.
 * Show starts both friend loads and opens on the invitable list. A list only fills if its data is
 * already loaded at the time the tab is drawn; nothing in this class rebuilds it later.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_FriendsUI : MonoBehaviour 
{
	static UI_FriendsUI _inter;

	public UI_FriendsUI_FriendObjectUI friendsObject;

	public UIGrid 	friendsListGrid;

	public UIEventListener	closeButton;
	public UIEventListener  friendsButton;
	public UIEventListener  inviteButton;

	public UILabel			descriptionLabel;

	public static UI_FriendsUI inter
	{
		get
		{
			return _inter;
		}
	}

	List <UI_FriendsUI_FriendObjectUI> hideFriendObjectUIList = new List<UI_FriendsUI_FriendObjectUI>();
	List <UI_FriendsUI_FriendObjectUI> showFriendObjectUIList = new List<UI_FriendsUI_FriendObjectUI>();

	void Awake()
	{
		_inter = this;

		Hide();

		friendsObject.gameObject.SetActive( false );
		// The template itself is the first pooled row, so the first row fetched reuses it instead
		// of cloning.
		hideFriendObjectUIList.Add( friendsObject );

		closeButton.onClick += closeButton_OnClick;
		friendsButton.onClick += friendsButton_OnClick;

		inviteButton.onClick += inviteFriendsButton_OnClick;
	}


	void Start()
	{
	
	}

	void Update()
	{
		
	}

	public static void Show()
	{
		FacebookManger.inter.LoadFriends();
		FacebookManger.inter.LoadInviteFriends();
		inter.gameObject.SetActive ( true );

		inter.ShowUI();

	}

	public static void Hide()
	{
		inter.gameObject.SetActive ( false );
	}

	void ShowUI()
	{
		ShowInvitableFriends();
	}


	void ShowFriends()
	{
		HideAllFriendUI();
		if(FacebookManger.IsFrindsInfoLoaded)
		{
			ShowFriendsUI( SA_Singleton< SPFacebook>.Instance.friendsList ,false);
		}

		if(SA_Singleton< SPFacebook>.Instance.friendsList.Count <=0)
		{
			descriptionLabel.text = "";
		}else{
			descriptionLabel.text = "";
		}
	}

	void ShowInvitableFriends()
	{
		HideAllFriendUI();
		if(FacebookManger.IsInvitabFrindsInfoLoaded)
		{
			ShowFriendsUI( SA_Singleton< SPFacebook>.Instance.InvitableFriendsList ,true);
		}

		if(SA_Singleton< SPFacebook>.Instance.InvitableFriendsList.Count <=0)
		{
			descriptionLabel.text ="";
		}else{
			descriptionLabel.text = "";
		}
	}


	void ShowFriendsUI( List< FB_UserInfo > userInfos , bool isInvitableFriend )
	{
		for(int i=0;i<userInfos.Count;i++)
		{
			UI_FriendsUI_FriendObjectUI friend = GetFriendObjectUI();
			friend.SetUser( userInfos[i],isInvitableFriend);
			// Clearing onClick before adding the handler keeps a reused row from firing the
			// handler several times per click.
			friend.inviteButton.onClick = null;
			friend.inviteButton.onClick += inviteButton_OnClick;
		}
		friendsListGrid.Reposition();
	}

	void inviteButton_OnClick(GameObject go)
	{
		// Reads the row component from the clicked object and sends an invite to that row's user
		// id.
		UI_FriendsUI_FriendObjectUI friendObjectUI = go.GetComponent< UI_FriendsUI_FriendObjectUI>();

		FacebookManger.inter.Invite( new string[]{ friendObjectUI.userInfo.Id } ,OnAppRequestCompleteAction);
	}

	UI_FriendsUI_FriendObjectUI GetFriendObjectUI()
	{
		UI_FriendsUI_FriendObjectUI ret = null;
		if(hideFriendObjectUIList .Count > 0)
		{
			// Takes the last pooled row; when the pool is empty, it clones the template under the
			// grid so that Reposition lays it out.
			ret = hideFriendObjectUIList[hideFriendObjectUIList.Count -1];
			hideFriendObjectUIList.Remove ( ret );
		}else{
			GameObject go = NGUITools.AddChild ( friendsListGrid.gameObject , friendsObject.gameObject );
			ret = go.GetComponent< UI_FriendsUI_FriendObjectUI > ();
		}
		if(ret != null)
		{
			showFriendObjectUIList.Add ( ret );
		}
		ret.gameObject.SetActive ( true );
		return ret;
	}

	void HideAllFriendUI()
	{
		// Returns every shown row to the pool and deactivates it, so the next list starts from an
		// empty grid.
		while(showFriendObjectUIList.Count > 0)
		{
			UI_FriendsUI_FriendObjectUI friendObjectUI = showFriendObjectUIList[0];
			showFriendObjectUIList.RemoveAt(0  );
			hideFriendObjectUIList.Add ( friendObjectUI );
			friendObjectUI.gameObject.SetActive ( false );
		}
	}
	
	void OnAppRequestCompleteAction(FB_AppRequestResult result) 
	{
		if(result.IsSucceeded) {
			Debug.Log("App request succeeded");
			Debug.Log("ReuqetsId: " + result.ReuqestId);
			
			foreach(string Id in result.Recipients) {
				Debug.Log(Id);
			}
			
			Debug.Log("Original Facebook Responce: "+result.RawData);

			appRequestMessage = "Original Facebook Responce: "+result.RawData;
		} else {
			Debug.Log("App request has failed");

			appRequestMessage = "App request has failed"+result.Error;
		}
		
		// On failure, the message becomes the error text alone, replacing the longer message set
		// above.
		if(result.IsFailed)  {
			
			appRequestMessage = result.Error;
		}
		
		// Removes this handler from the static event so later request results do not reach it.
		SPFacebook.OnAppRequestCompleteAction -= OnAppRequestCompleteAction;
	}

	void closeButton_OnClick(GameObject go)
	{
		Hide();
	}

	void friendsButton_OnClick(GameObject go)
	{
		// This tab shows the invitable list; its background turns white and the other tab's turns
		// green.
		ShowInvitableFriends();
		friendsButton.transform.FindChild("Background").GetComponent<UISprite>().color = Color.white;
		inviteButton.transform.FindChild("Background").GetComponent<UISprite>().color = new Color(0.0f,1f,0,1f);
	}

	void inviteFriendsButton_OnClick(GameObject go)
	{
		ShowFriends();
		friendsButton.transform.FindChild("Background").GetComponent<UISprite>().color = new Color(0.0f,1f,0,1f);
		inviteButton.transform.FindChild("Background").GetComponent<UISprite>().color = Color.white;
	}


	string appRequestMessage = "Null";
}
