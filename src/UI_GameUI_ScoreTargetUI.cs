/*
 * Writes a target score with a "Score:" prefix, the current score as plain digits, and a slider
 * value into three assigned NGUI widgets.
 */
using UnityEngine;

public class UI_GameUI_ScoreTargetUI : MonoBehaviour {
	public UILabel targetScoreLabel;
	public UILabel curScoreLabel;
	public UISlider scoreBar;

	public void SetTargetLabel(int targetScore){
		targetScoreLabel.text = "Score:" + targetScore;
	}

	public void SetCurScoreLabel(int score){
		curScoreLabel.text = score.ToString ();
	}

	public void SetScoreBarValue(float v){
		scoreBar.value = v;
	}
}
