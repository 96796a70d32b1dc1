using UnityEngine;

/// <summary>
/// A power-up slot showing the owned count, or the add button when none are owned.
/// </summary>
public class UI_PopPropObjectUI : MonoBehaviour {
	public UITexture propIcon;
	public UILabel propCount;
	public UIEventListener addButton;
	public PuzzlePopProps.PropsData propsData;
	public int count = -1;

	public PuzzlePopProps.PropsData getPropData{
		get{
			return propsData;
		}
	}

	public void SetData(PuzzlePopProps.PropsData setData){
		// The count is read from the new data, so ShowUI shows its count or the add button.
		count = setData.playerOwnCount;
		propsData = setData;
		propIcon.mainTexture = propsData.propsIcon;
		// Each call adds another click handler, so SetData is meant to run once per slot.
		addButton.onClick += AddButton_OnClick;
		ShowUI ();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Refreshes the visibility only when the owned count changes.
		if (count != propsData.playerOwnCount) {
			count = propsData.playerOwnCount;
			ShowUI();
		}
		propCount.text = count.ToString ();
	}

	void AddButton_OnClick(GameObject go){
		UI_StoreUI.ShowPage(UI_StoreUI.StorePage.PropsPage);
		UI_StoreUI.Show();
	}

	public void ShowUI(){
		// Zero or less shows the add button instead of the count.
		if (count > 0) {
			propCount.gameObject.SetActive (true);
			addButton.gameObject.SetActive(false);
		} else {
			propCount.gameObject.SetActive(false);
			addButton.gameObject.SetActive(true);
		}
	}
}
