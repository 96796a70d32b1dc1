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

        public void Stop()
        {
            playing = false;
        }
    }
}
