using UnityEngine;

public class ItemSpecialPrefab : MonoBehaviour 
{
    UITexture[] renderQueues;
    public UITexture itemTexture;
    public bool isBefore = true;

    public void Init()
    {
        // Needs a UI_ItemUI on this object or one of its parents.
        itemTexture = transform.GetComponentInParent<UI_ItemUI>().uiTexture;
        renderQueues = GetComponentsInChildren<UITexture>();
        for (int i = 0; i < renderQueues.Length; i++)
        {
            if (isBefore)
            {
                // Depths are added to, not set: a child at depth 0 over an item at depth 5 becomes
                // 6 in front or 4 behind, and a second Init shifts them again.
                renderQueues[i].depth += itemTexture.depth + 1;
            }
            else
            {
                renderQueues[i].depth += itemTexture.depth - 1;
            }
        }
    }

    void Update()
    {

    }
}
