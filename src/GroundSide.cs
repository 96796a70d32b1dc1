/*
 * Shows or hides the two corner pieces of one cell edge, each according to its own flag; the side
 * transform itself is not changed here.
 */
using UnityEngine;

public class GroundSide : MonoBehaviour 
{
    public Transform side;
    public Transform leftHorn;
    public Transform rightHorn;
    
    public void SetHorn(bool left, bool right)
    {
        if(left)
        {
            leftHorn.gameObject.SetActive(true);
        }
        else
        {
            leftHorn.gameObject.SetActive(false);
        }
        
        if(right)
        {
            rightHorn.gameObject.SetActive(true);
        }
        else
        {
            rightHorn.gameObject.SetActive(false);
        }
    }
}
