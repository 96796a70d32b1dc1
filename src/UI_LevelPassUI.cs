/*
 * Runs the level-passed dialog as a static instance registered in Awake. Show fills in the level
 * number, score and stars, plays a stinger and drops the panel from y 1800, while Hide sends it
 * back up. Earned stars are chained so that each star's scale tween starts the next, and the last
 * earned star schedules an interstitial after a delay. The buttons load the level list, reload the
 * current scene, or load the next level when one exists.
 */
using UnityEngine;

public class UI_LevelPassUI : MonoBehaviour {
	/// <summary>
	/// Read by OnUIFishing to decide whether a finished tween ended a show or a hide.
	/// </summary>
	public static bool isShow = false;
	public UILabel levelLabel;
	public UISprite[] stars;
	public UILabel scoreLabel;
	public UISprite awardIcon;
	public UILabel awardLabel;

	public UIEventListener closeButton;
	public UIEventListener restartButton;
	public UIEventListener nextButton;

	public TweenPosition tweenPosition;
	private static UI_LevelPassUI inter = null;

	void Awake () {
		inter = this;
	}

	// Use this for initialization
	void Start () {
		closeButton.onClick += closeButton_OnClick;
		restartButton.onClick += restartButton_OnClick;
		nextButton.onClick += nextButton_OnClick;
		Hide ();
		tweenPosition = GetComponent<TweenPosition>();
	}

	// Update is called once per frame
	void Update () {

	}

	void closeButton_OnClick(GameObject go) {
		UI_LoadingUI.LoadLevel ("Level");
	}

	void restartButton_OnClick(GameObject go) {
		UI_LoadingUI.LoadLevel (Application.loadedLevelName);
	}

	void nextButton_OnClick(GameObject go) {
		GameLevel nextLevel = GameManger.getGameLevel.NextLevel ();
		if (nextLevel != null) {
			GameManger.SetGameLevel(nextLevel);
			UI_LoadingUI.LoadLevel (Application.loadedLevelName);
		} else {
			UI_LoadingUI.LoadLevel ("Level");
		}
	}

	public static void Show () {
		inter.gameObject.SetActive (true);
		// levelID is zero-based, so it is shown plus one.
		inter.levelLabel.text = "LEVEL:" + (GameManger.getGameLevel.levelID+1);
		AudionManger.inter.StopMusice ();
		AudionManger.inter.Play ("toybox_march_stinger_game_over");
		int star = GameManger.gamingData.getCurLevelStar;
		for (int i = 0; i < inter.stars.Length; i++) {
			if(i < star){
				inter.stars[i].spriteName = "btn_level_star";
				if(i > 0){
					// Chains the stars: with star 3, star 0 finishing starts star 1, and star 1
					// finishing starts star 2.
					inter.stars[i-1].GetComponent<TweenScale>().AddOnFinished(inter.stars[i].GetComponent<TweenScale>().ResetToPlay);
				}
				if(i == star-1){
					EventDelegate adshow = new EventDelegate(ADManger.inter, "DelayShowInterstitial");
					adshow.parameters[0] = new EventDelegate.Parameter((star == 3) ? 0.3f : 0.7f);
					inter.stars[i].GetComponent<TweenScale>().AddOnFinished(adshow);
				}
				inter.stars[i].transform.localScale = Vector3.zero;
			}else{
				inter.stars[i].spriteName = "btn_level_star_bg";
			}
			inter.stars[i].gameObject.SetActive(true);
		}

		inter.scoreLabel.text = "SCORE:" + GameManger.gamingData.getGameScore.ToString();

		isShow = true;
		inter.tweenPosition.from = new Vector3 (0, 1800, 0);
		inter.tweenPosition.to = Vector3.zero;
		inter.tweenPosition.ResetToPlay ();
	}

	public static void Hide () {
		isShow = false;
		inter.tweenPosition.from = Vector3.zero;
		inter.tweenPosition.to = new Vector3 (0, 1800, 0);
		inter.tweenPosition.ResetToPlay ();
	}

	/// <summary>
	/// After a show, starts the first star's tween, which runs the whole chain; after a hide,
	/// deactivates the panel.
	/// </summary>
	public void OnUIFishing(){
		if (isShow) {
			if(GameManger.gamingData.getCurLevelStar > 0){
				inter.stars[0].GetComponent<TweenScale>().ResetToPlay();
			}
		} else {
			gameObject.SetActive(false);
		}
	}
}
