/*
 * Fills a grid with one 128-pixel icon per given texture, centres the grid, and shows a label text
 * and a slider value for a pop-item total goal.
 */
using UnityEngine;

public class UI_GameUI_PopItemTotalUI : MonoBehaviour {
	public UIGrid itemIconRoot;
	public UISlider itemTotalBar;
	public UILabel itemTotalLabel;

	public void SetItemIcon(Texture2D[] textures){
		for (int i = 0; i < textures.Length; i++) {
			UITexture obj = NGUITools.AddChild<UITexture>(itemIconRoot.gameObject);
			obj.mainTexture = textures[i];
			obj.width = obj.height = 128;
		}
		itemIconRoot.Reposition ();
		// Shifts the grid left by half its width plus 64; for example, 3 icons at cellWidth 128
		// give x = -192 + 64 = -128.
		itemIconRoot.transform.localPosition = new Vector3 (-textures.Length * itemIconRoot.cellWidth * 0.5f + 64, itemIconRoot.transform.localPosition.y, 0);
	}

	public void SetTotalValue(string totalStr, float barValue){
		itemTotalLabel.text = totalStr;
		itemTotalBar.value = barValue;
	}
}
