using UnityEngine;

/// <summary>
/// 显示当前扩散合成的图片
/// </summary>
public class ShowCurExpandItemTexture : MonoBehaviour {

    /// <summary>
    /// UI贴图
    /// </summary>
    public UITexture uiTexture;

    //关联的UI项目
    private UI_ItemUI itemUI;
	// Use this for initialization
	void Start () {
        itemUI = GetComponentInParent<UI_ItemUI>();
	}	
	// Update is called once per frame
	void Update () {
        if (itemUI != null)
        {
            // Polled every frame. When there is no current expand item, the last texture shown
            // stays.
            Item curExpandItem = itemUI.getExpandPopComposeItem.curExpandItem;
            if (curExpandItem != null)
            {
                uiTexture.mainTexture = curExpandItem.GetUIShowTexture();
            }
        }
	}
}
