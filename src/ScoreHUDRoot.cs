using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Floating labels over the board: scores and the running line count. It sits where the board's
/// tiles sit, so a lattice's local position places a label over it. A label rises and fades for
/// showTime seconds, then is hidden and reused.
/// </summary>
public class ScoreHUDRoot : MonoBehaviour {
	private static ScoreHUDRoot _inter;
	public static ScoreHUDRoot inter{
		get{return _inter;}
	}

	public UILabel labelPrefab;
	public float showTime = 1f;
	public float riseSpeed = 100f;

	List<UILabel> hideLabels = new List<UILabel>();
	Dictionary<UILabel, float> showLabels = new Dictionary<UILabel, float>();

	void Awake(){
		_inter = this;
		labelPrefab.gameObject.SetActive(false);
	}

	void Update(){
		foreach (UILabel label in new List<UILabel>(showLabels.Keys)) {
			float showedTime = Time.time - showLabels[label];
			if (showedTime >= showTime) {
				showLabels.Remove(label);
				label.gameObject.SetActive(false);
				hideLabels.Add(label);
				continue;
			}
			label.transform.localPosition += Vector3.up * riseSpeed * Time.deltaTime;
			label.alpha = 1f - showedTime / showTime;
		}
	}

	public UILabel Show(string text, Vector3 localPosition){
		UILabel label = null;
		if (hideLabels.Count > 0) {
			label = hideLabels[hideLabels.Count - 1];
			hideLabels.RemoveAt(hideLabels.Count - 1);
		} else {
			label = NGUITools.AddChild(gameObject, labelPrefab.gameObject).GetComponent<UILabel>();
		}
		LabelShow(text, localPosition, label);
		return label;
	}

	/// <summary>
	/// Shows the text on a label already given out, at that place, and starts its time again, even
	/// when the label had already faded out.
	/// </summary>
	public void LabelShow(string text, Vector3 localPosition, UILabel label){
		hideLabels.Remove(label);
		label.gameObject.SetActive(true);
		label.text = text;
		label.transform.localPosition = localPosition;
		label.alpha = 1f;
		showLabels[label] = Time.time;
	}
}
