/*
 * Holds the ItemEffect used for the big bomb, set in the Inspector.
 */
using UnityEngine;

public class GameEffectSetting : MonoBehaviour {
	
	public ItemEffect bigBombEffect;
	
}
