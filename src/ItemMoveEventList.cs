/*
 * ItemMoveEvent records a position tween together with its start and end points. ItemMoveEventList
 * keeps a private list of such events, and GetMoveEventList creates a new GameObject carrying a
 * fresh list component.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMoveEvent
{
    public TweenPosition tweenPosition;
    public Vector3 fromPosition;
    public Vector3 toPosition;
}

public class ItemMoveEventList : MonoBehaviour
{
    private List<ItemMoveEvent> itemMoveEvents = new List<ItemMoveEvent>();

    public static ItemMoveEventList GetMoveEventList()
    {
        GameObject newObj = new GameObject();
        return newObj.AddComponent<ItemMoveEventList>();
    }
    
    // Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
