// Stand-in for UnityEngine.AudioClip and AudioSource: state only, there is no sound device.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        bool playing;

        public bool isPlaying
        {
            get { return playing && clip != null; }
        }

        public void Play()
        {
            playing = true;
        }

        /// <summary>Plays a clip over this source's own; with no sound device, nothing is kept.</summary>
        public void PlayOneShot(AudioClip oneShotClip)
        {
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
