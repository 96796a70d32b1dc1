/*
 * One row in the friends list: it holds a user's info, sets the row's button text and sprite by
 * list type, and keeps the name and picture in sync each frame.
 */
using UnityEngine;

public class UI_FriendsUI_FriendObjectUI : MonoBehaviour 
{
	FB_UserInfo _userInfo;

	public UITexture 	userIcon;
	public UILabel 		userName;

	public UILabel 		buttonLabel;
	public UISprite  	buttonBackground;

	bool _isInvitableFriend = false;
	bool haveEnergy;
	public UIEventListener inviteButton;
	
	public FB_UserInfo userInfo
	{
		get
		{
			return _userInfo;
		}
	}
	public bool isInvitableFriend
	{
		get
		{
			return _isInvitableFriend;
		}
	}
	void Awake()
	{
		
	}

	public void SetUser( FB_UserInfo info )
	{
		SetUser ( info , false);
	}

	public void SetUser( FB_UserInfo info , bool isInvitableFriend)
	{
		_userInfo = info;
		_isInvitableFriend = isInvitableFriend;
		// Invitable rows get a green GET button when haveEnergy is set and an orange GIFT button
		// otherwise; rows for existing friends get an orange INVITE button.
		if( isInvitableFriend )
		{
			if(haveEnergy)
			{
				buttonBackground.spriteName = "btn_level_green";
				buttonLabel.text = "GET";
			}else{
				buttonBackground.spriteName = "btn_level_orange";
				buttonLabel.text = "GIFT";
			}
		}else{

			buttonLabel.text = "INVITE";
			buttonBackground.spriteName = "btn_level_orange";

		}
	}

	void Update()
	{
		if(userInfo != null)
		{
			Texture2D profileTexture = userInfo .GetProfileImage ( FB_ProfileImageSize.small );
			// The picture may not be ready yet; polling every frame fills in the icon once it
			// arrives and keeps the current icon until then.
			if(profileTexture != null)
			{
				userIcon.mainTexture = profileTexture;
			}
			userName.text = userInfo.Name;
		}

	}
}
