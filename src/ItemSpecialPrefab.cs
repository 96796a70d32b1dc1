/*
 * Places the textures of a special overlay prefab in front of or behind the item texture of the
 * nearest UI_ItemUI, found on this object or a parent.
 */
using UnityEngine;

public class ItemSpecialPrefab : MonoBehaviour 
{
    UITexture[] childTextures;
    public UITexture itemTexture;
    public bool isBefore = true;

    public void Init()
    {
        itemTexture = transform.GetComponentInParent<UI_ItemUI>().uiTexture;
        childTextures = GetComponentsInChildren<UITexture>();
        for (int i = 0; i < childTextures.Length; i++)
        {
            if (isBefore)
            {
                // Each child's depth is offset rather than replaced. With item depth 10 and a
                // child at 2, the child ends at 13 when in front and 11 when behind.
                childTextures[i].depth += itemTexture.depth + 1;
            }
            else
            {
                childTextures[i].depth += itemTexture.depth - 1;
            }
        }
    }

    void Update()
    {

    }
}
