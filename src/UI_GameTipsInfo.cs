using UnityEngine;

/// <summary>
/// A level's tips panel. While one with tips is open, the gift box keeps its ad back.
/// </summary>
public class UI_GameTipsInfo : MonoBehaviour {
	public string[] tips = new string[0];

	public bool hasTips(){
		return tips.Length > 0;
	}
}
