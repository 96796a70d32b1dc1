/*
 * Drives the look of one board cell. SetGround switches between the normal and hidden visuals and
 * toggles the drop marker. When a GroundSetting is held, it also copies that setting's textures
 * onto the four edge pieces, four corners and background. DrawSide chooses which edges and corners
 * appear, Show reveals a hidden cell with a one-off effect, and SetColor tints the background. The
 * groundSetting field persists between calls, so a setting passed once keeps applying on later
 * two-argument SetGround calls.
 */
using UnityEngine;

public class Ground : MonoBehaviour 
{
    /// <summary>
    /// 底色
    /// </summary>
    public UITexture colorGround;

    /// <summary>
    /// 正常物体
    /// </summary>
    public GameObject defulObj;

    /// <summary>
    /// 掉落物标记
    /// </summary>
    public GameObject dropIcon;

    /// <summary>
    /// 隐藏物体
    /// </summary>
    public GameObject hideMapObj;

    /// <summary>
    /// 阴影物体
    /// </summary>
    public GameObject shadowsObj;

    /// <summary>
    /// 显示的特效
    /// </summary>
    public ItemEffect showEffect;

    /// <summary>
    /// 边框
    /// </summary>
    public UITexture leftSide;
    public UITexture rightSide;
    public UITexture upSide;
    public UITexture downSide;

    public UITexture left_Down_Corner;
    public UITexture right_Down_Corner;
    public UITexture left_Up_Corner;
    public UITexture right_Up_Corner;

    /// <summary>
    /// Holds the last setting passed to SetGround or assigned in the inspector; while it is null,
    /// the edge and background textures are left as they are.
    /// </summary>
    public GroundSetting groundSetting;

    /// <summary>
    /// 格子类型
    /// </summary>
    public GroundType groundType = GroundType.Mid;

    /// <summary>
    /// 设置背景颜色
    /// </summary>
    public void SetColor(Color setColor)
    {
        colorGround.color = setColor;
    }

    /// <summary>
    /// Reuses the stored groundSetting, because a null argument never replaces it.
    /// </summary>
    public void SetGround(bool isGetDrop, bool isHide)
    {
        SetGround(isGetDrop, isHide, null);
    }

    /// <summary>
    /// 设置场景
    /// </summary>
    public void SetGround(bool isGetDrop, bool isHide, GroundSetting newGroundSetting)
    {
        // A null argument keeps the stored setting instead of clearing it.
        if (newGroundSetting != null)
        {
            groundSetting = newGroundSetting;
        }

        dropIcon.SetActive(isGetDrop);
        // Exactly one of defulObj and hideMapObj is active after this block.
        if (isHide)
        {
            defulObj.SetActive(false);
            hideMapObj.SetActive(true);
        }
        else
        {
            defulObj.SetActive(true);
            hideMapObj.SetActive(false);
        }

        // Textures are reassigned on every call while a setting is held, even when only the drop
        // or hide state changed.
        if (groundSetting != null)
        {
            leftSide.material.mainTexture = groundSetting.leftSide;
            rightSide.material.mainTexture = groundSetting.rightSide;
            upSide.material.mainTexture = groundSetting.upSide;
            downSide.material.mainTexture = groundSetting.downSide;

            left_Down_Corner.material.mainTexture = groundSetting.left_Down_Corner;
            right_Down_Corner.material.mainTexture = groundSetting.right_Down_Corner;
            left_Up_Corner.material.mainTexture = groundSetting.left_Up_Corner;
            right_Up_Corner.material.mainTexture = groundSetting.right_Up_Corner;

            colorGround.material.mainTexture = groundSetting.groundBackground;
        }
    }

    /// <summary>
    /// 从隐藏变为显示
    /// </summary>
    public void Show()
    {
        // A null showEffect skips the effect; unlike SetGround, the drop marker and textures are
        // not touched.
        AddEffect(showEffect);
        defulObj.SetActive(true);
        hideMapObj.SetActive(false);
    }

    /// <summary>
    /// 画边
    /// </summary>
    public void DrawSide(bool up, bool left, bool right, bool down)
    {
        // The shadow is on whenever at least one edge is drawn.
        if (up || left || right || down)
        {
            shadowsObj.SetActive(true);
        }
        else
        {
            shadowsObj.SetActive(false);
        }

        // Every piece is turned off first so pieces from an earlier call do not linger; the blocks
        // below then turn on only what the flags ask for.
        leftSide.gameObject.SetActive(false);
        rightSide.gameObject.SetActive(false);
        upSide.gameObject.SetActive(false);
        downSide.gameObject.SetActive(false);
        left_Down_Corner.gameObject.SetActive(false);
        right_Down_Corner.gameObject.SetActive(false);
        left_Up_Corner.gameObject.SetActive(false);
        right_Up_Corner.gameObject.SetActive(false);

        // A corner appears only when both edges meeting at it are drawn. For example, up and left
        // give upSide, leftSide and left_Up_Corner, while down alone gives only downSide. Each
        // corner is checked from both of its edges, so it is set twice with the same result.
        if (up)
        {
            upSide.gameObject.SetActive(true);

            if (left)
            {
                left_Up_Corner.gameObject.SetActive(true);
            }

            if (right)
            {
                right_Up_Corner.gameObject.SetActive(true);
            }
        }

        if (left)
        {
            leftSide.gameObject.SetActive(true);

            if (up)
            {
                left_Up_Corner.gameObject.SetActive(true);
            }

            if (down)
            {
                left_Down_Corner.gameObject.SetActive(true);
            }
        }

        if (right)
        {
            rightSide.gameObject.SetActive(true);

            if (up)
            {
                right_Up_Corner.gameObject.SetActive(true);
            }

            if (down)
            {
                right_Down_Corner.gameObject.SetActive(true);
            }
        }

        if (down)
        {
            downSide.gameObject.SetActive(true);

            if (left)
            {
                left_Down_Corner.gameObject.SetActive(true);
            }

            if (right)
            {
                right_Down_Corner.gameObject.SetActive(true);
            }
        }
    }

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {

	}

    /// <summary>
    /// 添加特效
    /// </summary>
    private void AddEffect(ItemEffect thisEffect)
    {
        if (thisEffect == null)
        {
            return;
        }
        // The copy is added under this cell's parent rather than under the cell, then moved to the
        // cell's world position, so the cell must have a parent transform.
        GameObject newEffect = NGUITools.AddChild(transform.parent.gameObject, thisEffect.gameObject);
        newEffect.transform.position = transform.position;
        newEffect.GetComponent<ItemEffect>().Play();
    }
}
