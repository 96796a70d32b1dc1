/*
 * Shows a panel and flying note icons when items are replaced on the board. Each replaced lattice
 * gets a note, either taken from a pool of idle notes or cloned from itemNote, that flies from the
 * origin to that lattice's position, and Update returns finished notes to the pool. Update also
 * slides itemsRoot in while the game reports pending replace events, showing the last event's item
 * texture, and slides it out when none remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ItemUI_ReplacedItemUI : MonoBehaviour {
	public TweenPosition itemsRoot;
	public TweenPosition itemNote;
	public UITexture getTexture;

	private bool isShow;
	/// <summary>
	/// Notes that are currently flying; hideTweenPosition holds the idle ones ready for reuse.
	/// </summary>
	private List<TweenPosition> showTweenPosition = new List<TweenPosition>();
	private List<TweenPosition> hideTweenPosition = new List<TweenPosition>();
	private Vector3 showPosition = new Vector3(-105, 245, 0);
	private Vector3 hidePosition = new Vector3(159, 245, 0);

	// Use this for initialization
	void Start () {
		// The template note is the first pooled entry, so the first replace reuses it before any
		// clone is made.
		hideTweenPosition.Add (itemNote);
		itemNote.gameObject.SetActive (false);

		GameManger.inter.onReplacedItems += OnReplacedItem;

		itemsRoot.from = showPosition;
		itemsRoot.to = hidePosition;
		itemsRoot.transform.localPosition = hidePosition;
	}
	
	// Update is called once per frame
	void Update () {
		if (showTweenPosition.Count > 0) {
			for (int i = 0; i < showTweenPosition.Count; i++) {
				// A note whose flight has ended is turned off and goes back to the pool.
				if(!showTweenPosition[i].enabled){
					TweenPosition tweenPosition = showTweenPosition[i];
					tweenPosition.gameObject.SetActive(false);
					if(!hideTweenPosition.Contains(tweenPosition)){
						hideTweenPosition.Add(tweenPosition);
					}
					showTweenPosition.Remove(tweenPosition);
				}
			}

		}
		int itemEventCount = GameManger.inter.replacedItemsEventCount;
		if (itemEventCount > 0) {
			// isShow keeps the slide from restarting every frame while the event count stays above
			// zero.
			if(!isShow){
				isShow = true;
				itemsRoot.from = hidePosition;
				itemsRoot.to = showPosition;
				itemsRoot.ResetToPlay();
				getTexture.mainTexture = GameManger.inter.getLastReplacedItemsEvent.doEventItem.GetUIShowTexture();
			}
		}else{
			if(isShow){
				isShow = false;
				itemsRoot.from = showPosition;
				itemsRoot.to = hidePosition;
				itemsRoot.ResetToPlay();
			}
		}
	}

	void OnReplacedItem(List<Lattice> replacedLattice, Item replaceItem){
		for (int i = 0; i < replacedLattice.Count; i++) {
			TweenPosition tween = null;
			Vector3 worldPos = GameManger.inter.GetLatticeWorldPosition(replacedLattice[i]);
			if(hideTweenPosition.Count > 0){
				tween = hideTweenPosition[0];
				hideTweenPosition.RemoveAt(0);
			}else{
				GameObject go = NGUITools.AddChild(itemsRoot.gameObject, itemNote.gameObject);
				tween = go.GetComponent<TweenPosition>();
			}
			tween.gameObject.SetActive(true);
			tween.from = Vector3.zero;
			// Converts the lattice's world position into the note parent's local space, because
			// the tween moves in local coordinates.
			tween.to = itemNote.transform.parent.InverseTransformPoint(worldPos);
			tween.ResetToPlay();
			tween.GetComponent<TweenScale>().ResetToPlay();
			tween.GetComponent<UITexture>().mainTexture = replaceItem.GetUIShowTexture();
			showTweenPosition.Add(tween);
		}
	}
}
