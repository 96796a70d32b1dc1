/*
 * Keeps one static instance that hides itself in Awake. On the first Show it stops the music,
 * plays a jingle, activates itself and replays its position tween, and isShowed then blocks any
 * later Show.
 */
using UnityEngine;

public class UI_LevelCompletedTipUI : MonoBehaviour {

	private static UI_LevelCompletedTipUI _inter;
	bool isShowed = false;

	public static UI_LevelCompletedTipUI inter{
		get{
			return _inter;
		}
	}

	void Awake(){
		_inter = this;
		Hide ();
	}

	// Use this for initialization
	void Start () {
	
	}

	void Update(){

	}

	public static void Show () {
		if (!inter.isShowed) {
			AudionManger.inter.StopMusice();
			AudionManger.inter.Play("WinLoseJingles_Electronic_003");
			_inter.gameObject.SetActive (true);
			_inter.gameObject.GetComponent<TweenPosition>().ResetToPlay();
			inter.isShowed = true;
		}
	}

	public static void Hide () {
		_inter.gameObject.SetActive (false);
	}
}
