/*
 * Plays a level-specific animation when the parent UI_ItemUI changes state. On Start it subscribes
 * to onItemGamingTypeChange and activates only the animation whose index equals the item's level.
 * After that, a ToPop change plays that animation if isPopToPlay is set, and a DefulDeath change
 * plays it if isDieToPlay is set.
 */
using UnityEngine;

/// <summary>
/// 当道具出现或者消失时显示动画
/// </summary>
public class OnPopOrOnDieToPlayAnimation : MonoBehaviour {

    /// <summary>
    /// 使用的动画
    /// </summary>
    public Animation[] animations;
    private UI_ItemUI itemUI;
    /// <summary>
    /// 是否为弹出而播放
    /// </summary>
    public bool isPopToPlay = true;
    /// <summary>
    /// 是否为死亡而播放
    /// </summary>
    public bool isDieToPlay;
	// Use this for initialization
	void Start () {
        itemUI = GetComponentInParent<UI_ItemUI>();
        if (itemUI != null)
        {
            itemUI.onItemGamingTypeChange += OnItemGamingTypeChange;
        }
        else
        {
            // Without a parent UI_ItemUI nothing subscribes, and every animation keeps its editor
            // active state.
            return;
        }

        //隐藏与等级不同的动画
        for (int i = 0; i < animations.Length; i++){
            if(i == itemUI.itemLevel){
                animations[i].gameObject.SetActive(true);
            }else{
                animations[i].gameObject.SetActive(false);
            }
        }
	}

	// Update is called once per frame
	void Update () {

	}

    void OnItemGamingTypeChange(ItemGaingType changeType){
        if (changeType == ItemGaingType.ToPop && isPopToPlay && animations[itemUI.itemLevel] != null)
        {
            animations[itemUI.itemLevel].Play();
        }

        if (changeType == ItemGaingType.DefulDeath && isDieToPlay && animations[itemUI.itemLevel] != null)
        {
            animations[itemUI.itemLevel].Play();
        }
    }
}
