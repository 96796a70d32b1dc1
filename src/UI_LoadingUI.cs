/*
 * Plays a loading curtain animation between scenes. Start resets the static flags and runs the
 * clip backwards at double speed to open the curtain; when it stops, isHide is set and the object
 * disables itself. LoadLevel reactivates the object, runs the clip forwards to close the curtain
 * and enables the blocking collider, and Update loads the named scene once the animation stops.
 */
using UnityEngine;

public class UI_LoadingUI : MonoBehaviour {
	private static UI_LoadingUI _inter;
	private static string loadSceneName = "Start";
	private static bool loadScene = false;
	/// <summary>
	/// Direction flag for PlayAnimation: true means the next play opens the curtain, and each play
	/// flips it.
	/// </summary>
	private static bool isShow = true;
	private static bool isHide = false;
	public BoxCollider boxCollider;

	private Animation animation;

	public static bool getIsHide{
		get{
			return isHide;
		}
	}

	void Awake(){
		_inter = this;
	}

	// Use this for initialization
	void Start () {
		animation = GetComponent<Animation> ();
		isShow = true;
		loadScene = false;
		isHide = false;
		PlayAnimation ();
	}
	
	// Update is called once per frame
	void Update () {
		if (!animation.isPlaying && loadScene) {
			Application.LoadLevel(loadSceneName);
		}
		if (!isShow) {
			if(!animation.isPlaying){
				isHide = true;
				gameObject.SetActive(false);
			}
		}
	}

	void PlayAnimation(){
		if (isShow) {
			animation ["LoadingAnimation"].time = animation ["LoadingAnimation"].clip.length;
			animation ["LoadingAnimation"].speed = -2f;
			animation.Play ();
			boxCollider.enabled = false;
			isShow = false;
			AudionManger.inter.Play("MOVEMENT_Snow_RR1_mono");
		} else {
			animation ["LoadingAnimation"].time = 0f;
			animation ["LoadingAnimation"].speed = 2f;
			animation.Play ();

			boxCollider.enabled = true;
			isShow = true;
		}
	}

	public static void LoadLevel(string sceneName) {
		loadSceneName = sceneName;
		loadScene = true;
		isShow = false;
		_inter.gameObject.SetActive (true);
		_inter.PlayAnimation ();
		AudionManger.inter.Play("MOVEMENT_Snow_RR2_mono");
	}
}
