// Stand-in for NGUI's UIPanel, UIScrollView and UICenterOnChild: the panel's alpha and clip offset, the
// scroll view's drag notifications, and centring the view on a child.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public Vector2 clipOffset;
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
}

public class UICenterOnChild : MonoBehaviour
{
    /// <summary>Moves the panel so that the child sits in the middle of its clip region.</summary>
    public void CenterOn(Transform target)
    {
        UIPanel panel = GetComponentInParent<UIPanel>();
        Vector3 offset = target.localPosition - (Vector3)panel.clipOffset;
        panel.clipOffset = target.localPosition;
        panel.transform.localPosition -= offset;
    }
}
