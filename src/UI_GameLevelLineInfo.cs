/*
 * Holds path points for a level-select line and draws them as an editor gizmo; the object
 * deactivates itself on Awake.
 */
using UnityEngine;
using System.Collections.Generic;


public class UI_GameLevelLineInfo: MonoBehaviour
{
	
	public List< Vector3 > linePoints= new List<Vector3>();

	void Awake()
	{
		gameObject.SetActive ( false );
	}
	void Start()
	{
		Vector3[] testPoints = new Vector3[]{Vector3.zero,Vector3.one,new Vector3(2f,5f,7f)};
		// Draws a fixed three-point test line; Start runs only once the object is reactivated.
		iTween.DrawLine ( testPoints );
	}

	void OnDrawGizmos() {
		iTween.DrawPath ( linePoints.ToArray() , Color.magenta);
	}


}
