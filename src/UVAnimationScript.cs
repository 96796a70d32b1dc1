/*
 * Plays a flipbook by stepping the material's main texture offset through a countX by countY grid
 * of frames, moving on one frame every scrollSpeed seconds.
 */
using UnityEngine;

public class UVAnimationScript : MonoBehaviour
{
    private float time;
    private float offsetX;
    private float offsetY;
    private Vector2 singleTexSize;

    //每过几秒切换下一帧 
    public float scrollSpeed = 5.0f;

    // How many columns & rows
    public int countX = 4;
    public int countY = 4;

    // Use this for initialization
    void Start()
    {
        // This is one frame's share of the texture, e.g. 0.25 by 0.25 for a 4 by 4 grid.
        singleTexSize = new Vector2(1f / countX, 1f / countY);
        GetComponent<Renderer>().material.mainTextureScale = singleTexSize;
    }

    void Update()
    {
        if (Time.time - time > scrollSpeed)
        {
            time = Time.time;
            // With countX 4, offsetX steps through 0, 0.25, 0.5 and 0.75, then wraps to 0 while
            // offsetY moves up one row; after the last row both reset, so all 16 frames play in
            // order.
            offsetX += 1f / countX;
            if (offsetX > (1f - 1f / countX))
            {
                offsetX = 0;
                offsetY += 1f / countY;
            }
            if (offsetY > (1f - 1f / countY))
            {
                offsetX = 0;
                offsetY = 0;
            }
            GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offsetX, offsetY));
        }
    }
}
