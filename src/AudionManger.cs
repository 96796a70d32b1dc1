using UnityEngine;

/// <summary>
/// Plays the game's music and sounds. Named clips come from Resources; a looped clip is the music.
/// musiceOff silences the music and soundOff the sounds; both are switched from the map and the
/// pause panel. A null clip plays nothing.
/// </summary>
public class AudionManger : MonoBehaviour {
	public static bool musiceOff = false;
	public static bool soundOff = false;

	private static AudionManger _inter;
	public static AudionManger inter{
		get{
			// Kept across scenes, so the music plays on while the scenes change.
			if (_inter == null) {
				GameObject obj = new GameObject("AudionManger");
				DontDestroyOnLoad(obj);
				_inter = obj.AddComponent<AudionManger>();
			}
			return _inter;
		}
	}

	AudioSource musicSource;
	AudioSource soundSource;

	void Awake(){
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		soundSource = gameObject.AddComponent<AudioSource>();
	}

	void Update(){
		musicSource.mute = musiceOff;
		soundSource.mute = soundOff;
	}

	public void Play(string clipName){
		Play(clipName, false);
	}

	public void Play(string clipName, bool loop){
		Play(Resources.Load(clipName, typeof(AudioClip)) as AudioClip, loop, false);
	}

	public void Play(AudioClip clip){
		Play(clip, false, false);
	}

	/// <summary>
	/// A looped clip becomes the music; the music already playing is not restarted. A one-shot
	/// sound plays over the others, as many tiles pop at once; any other sound takes the place of
	/// the last.
	/// </summary>
	public void Play(AudioClip clip, bool loop, bool isOneShot){
		if (clip == null) {
			return;
		}
		if (loop) {
			if (musicSource.clip == clip && musicSource.isPlaying) {
				return;
			}
			musicSource.clip = clip;
			musicSource.mute = musiceOff;
			musicSource.Play();
			return;
		}
		if (soundOff) {
			return;
		}
		if (isOneShot) {
			soundSource.PlayOneShot(clip);
		} else {
			soundSource.clip = clip;
			soundSource.Play();
		}
	}

	public void StopMusice(){
		musicSource.Stop();
	}
}
