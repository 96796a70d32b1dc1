// Stand-in for NGUI's UIGrid: lays its active children out in order, one cell apart, in a row or a column.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public void Reposition()
    {
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * index, 0f, child.localPosition.z)
                : new Vector3(0f, -cellHeight * index, child.localPosition.z);
            index++;
        }
    }
}
