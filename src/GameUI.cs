/*
 * Runs the in-game HUD: it sets up the score, target and step widgets from the current level and
 * refreshes them every frame from GameManger.gamingData. Start chooses which target panel to show
 * from the level's pass type and gives gamingData the transforms of several widgets (targets,
 * hidden-map item, ITN item, replaced items, step label) as screen anchors. Update reads score,
 * steps, stars, combo and target progress each frame. A subscription to game status changes drives
 * the hidden-map item through isShowHideMap. When no level is loaded, both Start and Update return
 * early.
 */
using UnityEngine;



public class GameUI: MonoBehaviour
{
	public Transform itemUI;

	public UILabel 		stepLabel;
	public UIEventListener pauseButton;

	public UISlider		scoreBar;
	public UISprite[]	scoreStar;
	public UILabel		scoreLabel;
	public GameObject	hitUI;
	public UILabel		hitLabel;
	/// <summary>
	/// Starts at -1 rather than 0 so the first Update always differs from the combo count and sets
	/// the combo widget's visibility.
	/// </summary>
	int					curHit = -1;

	public UI_GameUI_TargetItemUI 	assetTargetItemUI;
	public UI_GameUI_PopItemTotalUI popItemTotalUI;
	public UIGrid					targetItemUIGrid;

	public UI_GameUI_ScoreTargetUI	scoreTargetUI;

	/// <summary>
	/// Built in Start only for PopItem levels, with one entry per target, in the same order as the
	/// gamingData target indices.
	/// </summary>
	UI_GameUI_TargetItemUI[] targetItemUI;
	/// <summary>
	/// Created at most once, in Start, for levels with a hidden lattice; stays null otherwise, and
	/// Update and OnGameStatusChange check for that.
	/// </summary>
	UI_GameUI_TargetItemUI hideMapNeedItemUI;

	public UI_GameUI_TargetItemUI ITNItemUI;

	public Transform replacedItemPos;

	void Start()
	{
		AudionManger.inter.Play("05 - Day Trip - Loop",true);

		pauseButton.onClick += pauseButton_OnClick;

		// Returning here leaves the status-change handler unsubscribed and skips all target setup;
		// Update makes the same check, so the HUD stays idle.
		if(GameManger.getGameLevel == null)
		{
			return;
		}
		GameManger.inter.onGameStatusChange += OnGameStatusChange;

		for(int i=0;i<scoreStar.Length;i++)
		{
			if(GameManger.gamingData != null)
			{
				int scoreNum = GameManger.gamingData.GetScoreFromStar(i);
				// Places each star along the bar at its score threshold. For example, a threshold
				// of 3000 with a max score of 6000 on a 400-wide bar gives x = 0.5 × 400 = 200.
				float x = (scoreNum*1f/GameManger.gamingData.getMaxScore)*scoreBar.foregroundWidget.width;
				Vector3 pos = scoreStar[ i ].transform.localPosition;
				scoreStar[ i ].transform.localPosition = new Vector3(x,pos.y,pos.z);
				// Each star starts with the unlit sprite; Update swaps in the lit sprite once the
				// level's star count reaches it.
				scoreStar[ i ].spriteName = "btn_level_star_bg";
			}
		
		}

		switch (GameManger.getGameLevel.passType) {
		case GameLevelPassType.Score:
		case GameLevelPassType.ScoreAndStepRunOut:
			{
				popItemTotalUI.gameObject.SetActive ( false);
				scoreTargetUI.gameObject.SetActive ( true );
				scoreTargetUI.SetTargetLabel ( GameManger.gamingData.getTargetScore );

			}
			break;
		case GameLevelPassType.PopItem:
			{

				popItemTotalUI.gameObject.SetActive ( false);
				scoreTargetUI.gameObject.SetActive ( false);
				// Clones the target template under the grid once per target and points each
				// target's uiTransform at its own widget.
				targetItemUI = new UI_GameUI_TargetItemUI[GameManger.gamingData.targetCount];
			
				for( int i = 0; i < GameManger.gamingData.targetCount;i++ )
				{
					GameObject targetGameObject = NGUITools.AddChild ( targetItemUIGrid.gameObject , assetTargetItemUI.gameObject );
					targetItemUI[i] = targetGameObject.GetComponent< UI_GameUI_TargetItemUI >();

					targetItemUI[i].SetTargetIcon ( GameManger.gamingData.GetTargetItemTexture( i ) );
					targetItemUI[i].SetLabel ( GameManger.gamingData.GetTargetItemString( i ) );
					GameManger.gamingData.GetGamingLevelTarget(i).uiTransform = targetGameObject.transform;

				}
				// Lays out the clones added above.
				targetItemUIGrid.Reposition();
			}
			break;
		case GameLevelPassType.PopItemTotal:
			{
				popItemTotalUI.gameObject.SetActive ( true);
				scoreTargetUI.gameObject.SetActive ( false);
				Texture2D[] textures = GameManger.gamingData.GetTargetItemTextures( );
				popItemTotalUI.SetItemIcon( textures );
				for( int i = 0; i < GameManger.gamingData.targetCount;i++ )
				{
					// All targets share the single total panel's transform as their UI anchor.
					GameManger.gamingData.GetGamingLevelTarget(i).uiTransform = popItemTotalUI.transform;
				}	
			}
		break;
		}

		if(GameManger.getGameLevel.haveHideLattice)
		{
			// The widget is only built while the hidden map has not already been shown.
			if(hideMapNeedItemUI == null && !GameManger.inter.isShowHideMap)
			{
				GameObject targetGameObject = NGUITools.AddChild ( gameObject , assetTargetItemUI.gameObject );
				hideMapNeedItemUI = targetGameObject.GetComponent< UI_GameUI_TargetItemUI >();
				hideMapNeedItemUI.SetTargetIcon ( GameManger.getGameLevel.hideMapSetting.needItem.GetUIShowTexture() );
				GameManger.gamingData.hideMapeTargetUIPos = hideMapNeedItemUI.transform;
			}
		}
		if(GameManger.getGameLevel.haveITNItem)
		{
			ITNItemUI.gameObject.SetActive(true);
			ITNItemUI.SetTargetIcon ( GameManger.getGameLevel.itemITNSetting.targetItem.GetUIShowTexture() );
			GameManger.gamingData.ITNTargetUIPos = ITNItemUI.transform;
		
		}else{
			ITNItemUI.gameObject.SetActive(false);
		}

		GameManger.gamingData.replacedItemsTransform = replacedItemPos;
		GameManger.gamingData.stepUITransform = stepLabel.transform;


	}

	void Update()
	{
		if(GameManger.getGameLevel == null)
		{
			return;
		}

		switch (GameManger.getGameLevel.passType) {
		case GameLevelPassType.Score:
		case GameLevelPassType.ScoreAndStepRunOut:
			{


				scoreTargetUI.SetCurScoreLabel ( GameManger.gamingData.getGameScore);
				// Score divided by target score; once the score passes the target, the value goes
				// above 1.
				scoreTargetUI.SetScoreBarValue ( GameManger.gamingData.getGameScore*1f/ GameManger.gamingData.getTargetScore);

			}
			break;
		case GameLevelPassType.PopItem:
			{
				for( int i = 0; i < targetItemUI.Length;i++ )
				{
					UI_GameUI_TargetItemUI targetUI = targetItemUI[i];
					if( targetUI != null)
					{
						targetUI.SetLabel ( GameManger.gamingData.GetTargetItemString( i ) );
						// The isShowCompose check makes TargetCompose run once per target, not on
						// every frame after the target is composed.
						if( GameManger.gamingData.GetTargetItemCompose( i ) && ! targetUI.isShowCompose)
						{
							targetUI.TargetCompose();
						}

					}
				}
			}
			break;
		case GameLevelPassType.PopItemTotal:
			{
				string str = GameManger.gamingData.getCurItemTotal + "/"+GameManger.gamingData.getNeedItemTotal;
				// For example, 12 collected of 30 needed gives the label "12/30" and a bar value
				// of 0.4.
				float barValue = GameManger.gamingData.getCurItemTotal*1f / GameManger.gamingData.getNeedItemTotal; 
				popItemTotalUI.SetTotalValue(str,barValue);
			}
			break;
		}




		stepLabel.text = GameManger.gamingData.getGameStep.ToString();
		scoreLabel.text ="Score:"+GameManger.gamingData.getGameScore.ToString();
		scoreBar.value = GameManger.gamingData.getGameScore*1f/GameManger.gamingData.getMaxScore;

		// The star for the current count and every lower one are lit, so a move that passes two
		// thresholds at once lights both.
		switch(GameManger.gamingData.getCurLevelStar)
		{
		case 1:
			scoreStar[0].spriteName = "btn_level_star";
			break;
		case 2:
			scoreStar[1].spriteName = "btn_level_star";
			goto case 1;
		case 3:
			scoreStar[2].spriteName = "btn_level_star";
			goto case 2;
		}

		if(curHit != GameManger.inter.getComboCount)
		{
			curHit = GameManger.inter.getComboCount;
			// A combo shows only from 2 hits up; the scale tween restarts on each new count so
			// every change pulses.
			if(curHit > 1)
			{
				hitUI.SetActive(true);
				hitLabel.text = curHit.ToString();
				hitLabel.GetComponent<TweenScale>().ResetToPlay();
			}else{
				if(hitUI.activeSelf)
				{
					hitUI.SetActive(false);
				}
			}
		}

		// Updates the "died/needed" count and moves the widget to follow the hidden lattice
		// centre, offset by itemUI's local position; it stops once ShowHideLattice sets
		// isShowHideMap.
		if(hideMapNeedItemUI != null && !isShowHideMap)
		{
			hideMapNeedItemUI.SetLabel ( GameManger.gamingData.GetItemDieCount(GameManger.getGameLevel.hideMapSetting.needItem)+"/" +GameManger.getGameLevel.hideMapSetting.needCount );
			hideMapNeedItemUI.transform.localPosition = GameManger.inter.getHideLatticesCenterPos + itemUI.localPosition;
		}

		if(GameManger.getGameLevel.haveITNItem)
		{
			ITNItemUI.SetLabel( GameManger.inter.getITNItemString);
		}


		if(Input.GetKeyDown(KeyCode.Escape))
		{

			// Escape opens the pause panel only during play, as the pause button does, and only when
			// it is not already open, so a held or repeated key does not show it twice.
			if(UI_PauseUI.inter.gameObject.activeSelf == false && GameManger.inter.gameStatus == GameStatus.Gaming)
			{
				UI_PauseUI.Show( );
			}
		}

	}

	/// <summary>
	/// Set only by OnGameStatusChange; once true, Update stops refreshing the hidden-map widget.
	/// </summary>
	bool isShowHideMap = false;
	float showHideMapTime;
	void pauseButton_OnClick(GameObject go)
	{
		// Pausing is only allowed during play; clicks in other states do nothing.
		if(GameManger.inter.gameStatus == GameStatus.Gaming)
		{
			UI_PauseUI.Show();
		}
	}


	void OnGameStatusChange( GameStatus changeStatus )
	{
		switch(changeStatus)
		{
		case GameStatus.ShowHideLattice:
			isShowHideMap = true;
			showHideMapTime = Time.time;
			break;
		case GameStatus.DropItem:
			// The widget is hidden on DropItem only after the hidden lattice has been shown.
			if(hideMapNeedItemUI != null && isShowHideMap)
			{
				hideMapNeedItemUI.gameObject.SetActive ( false );
			}
			break;
		}
	}
}
