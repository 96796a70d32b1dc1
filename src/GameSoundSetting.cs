using UnityEngine;

/// <summary>
/// Clips are assigned in the inspector. A clip left unset is null.
/// </summary>
public class GameSoundSetting : MonoBehaviour {
	public AudioClip errorSound;
	public AudioClip goodSound;
	public AudioClip perfectSound;
	public AudioClip yeahSound;
	public AudioClip comboSound;
	public AudioClip hitSound;
	public AudioClip showMapSound;
	public AudioClip ITNSound;
	public AudioClip twoBombPopSound;
	public AudioClip doSameSound;
    public AudioClip lineEffectSound;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
