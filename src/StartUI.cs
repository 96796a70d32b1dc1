/*
 * Title screen: wires the start and Facebook buttons, runs one-time SDK setup, and plays the menu
 * music loop.
 */
using UnityEngine;

using System;

public class StartUI: MonoBehaviour
{

	public UIEventListener startButton;

	public UIEventListener facebookButton;

	DateTime startAppTime;
	/// <summary>
	/// Static, so ad, analytics and cross-promotion setup runs once per process even when this
	/// scene loads again.
	/// </summary>
	static bool isInited = false;

	void Start()
	{
		startButton.onClick += startButton_OnClick;
		facebookButton.onClick += facebookButton_OnClick;
		startAppTime = DateTime.Now;
		if(isInited == false)
		{
			isInited = true;
			ADManger.inter.Init();
			UMengManger.inter.Init();
			ZyManager.InitZYCrossPromotion();
			ADManger.inter.DelayShowInterstitial(0.2f);
		}
	

		AudionManger.inter.Play("04 - Sun Will Shine - Loop",true);
	}
	void Update()
	{
		// Checked every frame, so the Facebook button disappears as soon as login completes.
		if(SA_Singleton< SPFacebook>.Instance.IsLoggedIn == true)
		{
			facebookButton.gameObject.SetActive ( false);
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ZyManager.CallAppExit();
		}
	}

	void startButton_OnClick(GameObject go)
	{
		
		UI_LoadingUI.LoadLevel( "Level");
	}

	void facebookButton_OnClick( GameObject go )
	{
		FacebookManger.inter.Connect();
	}
}
