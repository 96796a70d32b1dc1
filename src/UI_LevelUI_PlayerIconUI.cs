/*
 * Every frame, shows the Facebook profile picture and name once user info has loaded, keeping the
 * old icon while the picture is null, and clears the name otherwise.
 */
using UnityEngine;

public class UI_LevelUI_PlayerIconUI : MonoBehaviour {
	public UITexture playerIcon;
	public UILabel playerName;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(FacebookManger.IsUserInfoLoaded){
			Texture2D profileTexture = SPFacebook.Instance.userInfo.GetProfileImage(FB_ProfileImageSize.normal);
			if(profileTexture != null){
				playerIcon.mainTexture = profileTexture;
			}
			playerName.text = SPFacebook.Instance.userInfo.Name;
		}else{
			playerName.text = string.Empty;
		}
	}
}
