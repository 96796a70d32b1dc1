/*
 * Draws one line segment with marker objects at both ends and hides itself 0.4 s after its last
 * SetLine by returning to Effect_LineEffect's pool.
 */
using UnityEngine;

public class Effect_LineObject : MonoBehaviour
{
    public LineRenderer line;
    public GameObject startPoint;
    public GameObject endPoint;
    private float time;
    private float hideTime = 0.4f;
    void Start()
    {
        time = Time.time;
    }
    void Update()
    {
        if (Time.time - time >= hideTime)
        {
            gameObject.SetActive(false);
            Effect_LineEffect.inter.HideLine(this);
        }
    }
    public void SetLine(Vector3 startPosition, Vector3 endPosition)
    {
        // Restarting the timer here gives a reused line its full 0.4 s, since Start runs only once
        // per object.
        time = Time.time;

        line.SetPosition(0, startPosition);
        line.SetPosition(1, endPosition);

        startPoint.transform.position = startPosition;
        endPoint.transform.position = endPosition;
    }
}
