/*
 * Pools short-lived line effects. Awake publishes this instance as inter, and Start deactivates
 * the template lineObject and makes it the first pooled entry. DrawLine hands out a pooled line or
 * clones the template under this object. HideLine deactivates a line and puts it back in the pool,
 * and each line calls it on itself when its time runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class Effect_LineEffect : MonoBehaviour
{
    private static Effect_LineEffect _inter;
    public Effect_LineObject lineObject;
    private List<Effect_LineObject> hideLineObjects = new List<Effect_LineObject>();
    private List<Effect_LineObject> showLineObjects = new List<Effect_LineObject>();
    public static Effect_LineEffect inter
    {
        get
        {
            return _inter;
        }
    }
    void Awake()
    {
        _inter = this;
    }
    void Start()
    {
        lineObject.gameObject.SetActive(false);
        hideLineObjects.Add(lineObject);
    }
    void Update()
    {
    }
    /// <summary>
    /// Takes the first pooled line before cloning, so new objects are made only when every existing
    /// line is in use; SetLine also restarts that line's hide timer.
    /// </summary>
    public Effect_LineObject DrawLine(Vector3 startPosition, Vector3 endPosition)
    {
        Effect_LineObject effectLineObject = null;
        if (hideLineObjects.Count > 0)
        {
            effectLineObject = hideLineObjects[0];
            effectLineObject.gameObject.SetActive(true);
            hideLineObjects.Remove(effectLineObject);
        }
        if (effectLineObject == null)
        {
            GameObject showLineObject = NGUITools.AddChild(gameObject, lineObject.gameObject);
            effectLineObject = showLineObject.GetComponent<Effect_LineObject>();
        }

        showLineObjects.Add(effectLineObject);
        effectLineObject.SetLine(startPosition, endPosition);

        return effectLineObject;
    }
    public void HideLine(Effect_LineObject hideObject)
    {
        if (hideObject == null)
        {
            return;
        }
        // The Contains check makes a repeated hide a no-op, so no line sits in the pool twice and
        // gets handed to two callers.
        if (!hideLineObjects.Contains(hideObject))
        {
            hideObject.gameObject.SetActive(false);
            hideLineObjects.Add(hideObject);
            if (showLineObjects.Contains(hideObject))
            {
                showLineObjects.Remove(hideObject);
            }
        }
    }
}
