/*
 * Runs the pause panel as a static instance registered in Awake. Start hooks up the buttons, hides
 * the panel and builds the goal display for the level's pass type, the same way the goal banner
 * does: the first star score, one slot per item goal, or one icon per goal with the required
 * total. Show activates the panel and refreshes the music and sound button colours from the static
 * audio flags, while Hide only deactivates it. Home spends one energy and saves before going to
 * the level list.
 */
using UnityEngine;

public class UI_PauseUI : MonoBehaviour {
	private static UI_PauseUI _inter;

	public UIEventListener homeButton;
	public UIEventListener playButton;
	public UIEventListener restartButton;
	public UISprite musiceSprite;
	public UIEventListener musiceButton;
	public UISprite soundSprite;
	public UIEventListener soundButton;
	public UIEventListener facebookButton;
	public GameObject scoreObj;
	public GameObject itemObj;
	public GameObject itemTotalObj;
	public UILabel levelLabel;
	public UILabel targetScore;
	public UIGrid itemGrid;
	public UI_GameUI_TargetItemUI targetItemUI;
	public UIGrid itemTotalGrid;
	public UITexture itemTotalTarget;
	public UILabel itemTotalLabel;
	
	public static UI_PauseUI inter{
		get{
			return _inter;
		}
	}
	
	void Awake(){
		_inter = this;
	}
	
	// Use this for initialization
	void Start () {
		homeButton.onClick += homeButton_OnClick;
		playButton.onClick += playButton_OnClick;
		restartButton.onClick += restartButton_OnClick;
		musiceButton.onClick += musiceButton_OnClick;
		soundButton.onClick += soundButton_OnClick;
		facebookButton.onClick += facebookButton_OnClick;
		// Hide runs before the goal display is built; deactivating the object does not stop the
		// rest of Start, so the panel is filled in while hidden.
		Hide ();

		switch(GameManger.getGameLevel.passType){
		case GameLevelPassType.Score:
		case GameLevelPassType.ScoreAndStepRunOut:
			scoreObj.SetActive(true);
			itemObj.SetActive(false);
			itemTotalObj.SetActive(false);
			// starScores[0] is the first star score, shown as the target.
			targetScore.text = "TARGET SCORE:" + GameManger.getGameLevel.starScores[0];
			break;
		case GameLevelPassType.PopItem:
			itemObj.SetActive(true);
			scoreObj.SetActive(false);
			itemTotalObj.SetActive(false);
			for(int i=0;i<GameManger.getGameLevel.levelTargetCount;i++){
				GameLevel.LevelTarget levelTarget = GameManger.getGameLevel.GetLevelTarget(i);
				// The first goal fills the template in place and later goals clone it.
				UI_GameUI_TargetItemUI targetUI = targetItemUI;
				if(i>0){
					targetUI = NGUITools.AddChild(itemGrid.gameObject, targetItemUI.gameObject).GetComponent<UI_GameUI_TargetItemUI>();
				}
				targetUI.SetTargetIcon(levelTarget.targetItem.GetUIShowTexture());
				targetUI.SetLabel(levelTarget.targetCount.ToString ());
			}
			itemGrid.Reposition();
			// Uses the same fixed 84-unit centring as the goal banner: three goals give x = -252 +
			// 84 = -168.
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

		// levelID is zero-based, hence the plus one.
		levelLabel.text = "Level:" + (GameManger.getGameLevel.levelID + 1);
	}

	// Update is called once per frame
	void Update () {

	}

	void homeButton_OnClick(GameObject go){
		// Leaving for the level list costs one energy, which is saved before the scene load
		// starts.
		PlayerDataManger.inter.energy --;
		PlayerDataManger.inter.Save ();
		UI_LoadingUI.LoadLevel ("Level");
	}
	
	void playButton_OnClick(GameObject go){
		Hide ();
	}
	
	void restartButton_OnClick(GameObject go){
		UI_LoadingUI.LoadLevel (Application.loadedLevelName);
	}

	void musiceButton_OnClick(GameObject go){
		// The static flag is toggled first so that ShowMusicButton reads the new state: gray when
		// off, green when on.
		AudionManger.musiceOff = !AudionManger.musiceOff;
		ShowMusicButton ();
	}

	void soundButton_OnClick(GameObject go){
		// Sound uses yellow instead of green when on.
		AudionManger.soundOff = !AudionManger.soundOff;
		ShowSoundButton ();
	}

	void ShowMusicButton(){
		if (AudionManger.musiceOff) {
			musiceSprite.spriteName = "btn_00_gray";
		} else {
			musiceSprite.spriteName = "btn_00_green";
		}
	}

	void ShowSoundButton(){
		if (AudionManger.soundOff) {
			soundSprite.spriteName = "btn_00_gray";
		} else {
			soundSprite.spriteName = "btn_00_yellow";
		}
	}

	void facebookButton_OnClick(GameObject go){
		FacebookManger.inter.Connect();
	}
	
	/// <summary>
	/// Button colours are refreshed on every Show, because the flags are static and live outside
	/// this panel.
	/// </summary>
	public static void Show () {
		inter.gameObject.SetActive (true);
		inter.ShowMusicButton ();
		inter.ShowSoundButton ();
	}
	
	public static void Hide () {
		inter.gameObject.SetActive (false);
	}
}
