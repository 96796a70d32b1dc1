/*
 * Stretches myTransform horizontally over time and keeps leftPoint and rightPoint at its two ends;
 * any axis whose flag is off stays at scale 1.
 */
using UnityEngine;
public class VerticalAndHorizontalParticle : MonoBehaviour
{
    public int scale;
    public Transform zi;
    public Transform myTransform;
    public Transform leftPoint;
    public Transform rightPoint;

    private float myScale = 1;
    private float myScaleY = 1;
    public bool doScaleX = true;
    public bool doScaleY = true;

    void Start()
    {
        if (myTransform != null)
            myTransform.localScale = new Vector3(doScaleX ? 0 : 1, doScaleY ? 0 : 1, 1);
    }
    void Update()
    {
        // myScale starts at 1 and grows by 10 per second, so after 0.5 s it is 6 and the end
        // points sit at -600 and 600 local units.
        myScale += Time.deltaTime * 10;
        myScaleY += ((1 - myScaleY) * Time.deltaTime * 6);

        // The Y scale is set straight to the integer field scale rather than animated.
        if (myTransform != null)
            myTransform.localScale = new Vector3(doScaleX ? myScale : 1, doScaleY ? scale : 1, 1);

        if (leftPoint != null)
            leftPoint.localPosition = new Vector3(-myScale * 100, 0, 0);
        if (rightPoint != null)
            rightPoint.localPosition = new Vector3(myScale * 100, 0, 0);
    }
}
