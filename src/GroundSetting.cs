/*
 * Holds the nine textures that Ground.SetGround copies onto a cell's four edges, four corners and
 * background.
 */
using UnityEngine;

public class GroundSetting : MonoBehaviour 
{
    public Texture2D leftSide;
    public Texture2D rightSide;
    public Texture2D upSide;
    public Texture2D downSide;

    public Texture2D left_Down_Corner;
    public Texture2D right_Down_Corner;
    public Texture2D left_Up_Corner;
    public Texture2D right_Up_Corner;

    public Texture2D groundBackground;
}
