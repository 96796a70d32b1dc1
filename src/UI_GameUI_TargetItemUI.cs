/*
 * Drives one goal slot that shows an item icon and a text, plus a completion mark that Awake
 * hides. TargetCompose shows the mark, plays composeAudio and replays the scale tween, while Show
 * only replays the tween.
 */
using UnityEngine;

public class UI_GameUI_TargetItemUI : MonoBehaviour {
	public UILabel targetLabel;
	public UITexture targetIcon;
	public GameObject targetCompose;
	public AudioClip composeAudio;

	private TweenScale tweenScale;

	/// <summary>
	/// True while the completion mark's own object is active, whatever the state of its parents.
	/// </summary>
	public bool isShowCompose{
		get{
			return targetCompose.activeSelf;
		}
	}

	void Awake(){
		targetCompose.SetActive (false);
		tweenScale = GetComponent<TweenScale> ();
	}
	
	public void SetTargetIcon(Texture2D targetTexture){
		targetIcon.mainTexture = targetTexture;
	}

	public void SetLabel(string str){
		targetLabel.text = str;
	}

	public void TargetCompose(){
		ShowComposeIcon ();
		AudionManger.inter.Play (composeAudio, false, false);
		tweenScale.ResetToPlay ();
	}

	public void ShowComposeIcon(){
		targetCompose.SetActive (true);
	}

	public void HideComposeIcon(){
		targetCompose.SetActive (false);
	}

	public void Show(){
		tweenScale.ResetToPlay ();
	}
}
