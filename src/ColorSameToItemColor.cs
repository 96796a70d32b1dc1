using UnityEngine;

public class ColorSameToItemColor : MonoBehaviour {

	public UITexture uiTexture;
	UI_ItemUI itemUI;
	// Use this for initialization
	void Start () {
		// Looked up once. Without a parent UI_ItemUI, Update does nothing.
		itemUI = GetComponentInParent<UI_ItemUI>();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (itemUI != null){
			
			Item thisItem = itemUI.getExpandPopComposeItem.curExpandItem;
			
			
			if (thisItem != null){
				Color setColor = thisItem.itemColor;
				// The item's colour is copied every frame but the texture's own alpha is kept, so
				// fades still apply.
				uiTexture.color = new Color(setColor.r, setColor.g, setColor.b , uiTexture.color.a);
			}
		}
	
	}
}
