/*
 * Builds the level-goal banner in Start from the current level's pass type, then slides it in once
 * the loading screen has finished hiding. Score levels show the first star score, PopItem levels
 * show one icon-and-count slot per goal, and PopItemTotal levels show one icon per goal plus the
 * required total. Update starts the position tween once, and when the tween stops it sets the game
 * status to StartGame and deactivates the banner.
 */
using UnityEngine;

public class UI_GamingUI_GameLevelTargetUI : MonoBehaviour {
	public GameObject scoreObj;
	public GameObject itemObj;
	public GameObject itemTotalObj;
	public UILabel targetScore;
	public UIGrid itemGrid;
	public UI_GameUI_TargetItemUI targetItemUI;
	public UIGrid itemTotalGrid;
	public UITexture itemTotalTarget;
	public UILabel itemTotalLabel;

	/// <summary>
	/// Set once the slide-in has started; it keeps the tween from restarting and gates the finish
	/// check.
	/// </summary>
	bool isShowed = false;
	TweenPosition tweenPosition;

	// Use this for initialization
	void Start () {
		tweenPosition = GetComponent<TweenPosition> ();
		switch(GameManger.getGameLevel.passType){
		case GameLevelPassType.Score:
		case GameLevelPassType.ScoreAndStepRunOut:
			scoreObj.SetActive(true);
			itemObj.SetActive(false);
			itemTotalObj.SetActive(false);
			targetScore.text = "TARGET SCORE:" + GameManger.getGameLevel.starScores[0];
			break;
		case GameLevelPassType.PopItem:
			itemObj.SetActive(true);
			scoreObj.SetActive(false);
			itemTotalObj.SetActive(false);
			for(int i=0;i<GameManger.getGameLevel.levelTargetCount;i++){
				GameLevel.LevelTarget levelTarget = GameManger.getGameLevel.GetLevelTarget(i);
				UI_GameUI_TargetItemUI targetUI = targetItemUI;
				// The first goal fills the template in place; only later goals are cloned.
				if(i>0){
					targetUI = NGUITools.AddChild(itemGrid.gameObject, targetItemUI.gameObject).GetComponent<UI_GameUI_TargetItemUI>();
				}
				targetUI.SetTargetIcon(levelTarget.targetItem.GetUIShowTexture());
				targetUI.SetLabel(levelTarget.targetCount.ToString ());
			}
			itemGrid.Reposition();
			// Centres the grid at a fixed 84 units per goal: two goals give x = -168 + 84 = -84,
			// and one goal gives 0.
			itemGrid.transform.localPosition = new Vector3(-GameManger.getGameLevel.levelTargetCount * 84 + 84, itemGrid.transform.localPosition.y, 0);
			break;
		case GameLevelPassType.PopItemTotal:
			itemTotalObj.SetActive(true);
			scoreObj.SetActive(false);
			itemObj.SetActive(false);
			for(int i=0;i<GameManger.getGameLevel.levelTargetCount;i++){
				GameLevel.LevelTarget levelTarget = GameManger.getGameLevel.GetLevelTarget(i);
				UITexture targetTexture = itemTotalTarget;
				if(i>0){
					GameObject go = NGUITools.AddChild(itemTotalGrid.gameObject, itemTotalTarget.gameObject);
					targetTexture = go.GetComponent<UITexture>();
				}
				targetTexture.mainTexture = levelTarget.targetItem.GetUIShowTexture();
			}
			itemTotalLabel.text = "TARGET:" + GameManger.getGameLevel.popItemTotal.ToString ();
			itemTotalGrid.Reposition ();
			itemTotalGrid.transform.localPosition = new Vector3(-GameManger.getGameLevel.levelTargetCount * 84 + 84, itemTotalGrid.transform.localPosition.y, 0);
			break;
		}
		// Places the banner at y 2000 until Update starts its tween.
		transform.localPosition = new Vector3 (0, 2000, 0);
	}
	
	// Update is called once per frame
	void Update () {
		if (UI_LoadingUI.getIsHide && !isShowed) {
			tweenPosition.ResetToPlay();
			isShowed = true;
		}

		// Treats a disabled tween as finished, so the game starts only after the slide has run.
		if (isShowed && !tweenPosition.enabled) {
			GameManger.inter.SetGameStatus(GameStatus.StartGame);
			gameObject.SetActive(false);
		}
	}
}
