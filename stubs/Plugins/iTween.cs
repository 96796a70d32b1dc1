// Stand-in for iTween's path helpers: a path's length (the sum of its segments) and the point at a fraction
// of that length. The editor gizmos draw nothing.
using UnityEngine;

public static class iTween
{
    public static float PathLength(Vector3[] path)
    {
        float length = 0f;
        for (int i = 1; i < path.Length; i++)
        {
            length += Vector3.Distance(path[i - 1], path[i]);
        }
        return length;
    }

    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        float remaining = Mathf.Clamp01(percent) * PathLength(path);
        for (int i = 1; i < path.Length; i++)
        {
            float segment = Vector3.Distance(path[i - 1], path[i]);
            if (remaining <= segment && segment > 0f) return path[i - 1] + (path[i] - path[i - 1]) * (remaining / segment);
            remaining -= segment;
        }
        return path[path.Length - 1];
    }

    public static void DrawLine(Vector3[] line)
    {
    }

    public static void DrawPath(Vector3[] path, Color color)
    {
    }
}
