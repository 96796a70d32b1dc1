using UnityEngine;

/// <summary>
/// Marks the camera that shows the board; tiles flying to the HUD read its position.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ItemCamera : MonoBehaviour {
	public static Camera mainCamera;

	void Awake(){
		mainCamera = GetComponent<Camera>();
	}
}
