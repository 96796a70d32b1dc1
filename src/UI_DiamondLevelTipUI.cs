/*
 * Tip panel shown only on Diamond levels; pressing OK plays its slide tween and then deactivates
 * it.
 */
using UnityEngine;



public class UI_DiamondLevelTipUI: MonoBehaviour
{

	public UIEventListener 	okButton;

	bool isHide = false;
	TweenPosition tweenPosition;

	void Start()
	{
		tweenPosition = GetComponent< TweenPosition>();

		okButton.onClick += okButton_OnClick;

		if(GameManger.inter.gameLevel.levelType != GameLevelType.Diamond)
		{
			gameObject.SetActive ( false);
		}
	}

	void Update()
	{
		if(isHide)
		{
			// Tweens disable themselves when they finish, so this waits for the slide to end
			// before hiding.
			if(! tweenPosition.enabled)
			{
				gameObject.SetActive ( false );
			}
		}
	}

	void okButton_OnClick(GameObject go)
	{
		tweenPosition.ResetToPlay ();

		isHide = true;
	}
}
