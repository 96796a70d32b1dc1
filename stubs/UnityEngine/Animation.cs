// Stand-in for UnityEngine.Animation, AnimationClip and AnimationState: a clip plays for its length at its
// state's speed (a negative speed runs back to 0), then stops and rewinds. Nothing is drawn, so no curves are sampled.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public float time;
        public float speed = 1f;
        internal bool playing;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [SerializeField]
        List<AnimationClip> clips = new List<AnimationClip>();
        [System.NonSerialized]
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get { return State(FindClip(name)); }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in states.Values)
                {
                    if (state.playing) return true;
                }
                return false;
            }
        }

        public void AddClip(AnimationClip newClip, string newName)
        {
            // The name argument is ignored here, so a clip is found only by its own name; Unity
            // files the clip under newName.
            if (newClip != null && !clips.Contains(newClip)) clips.Add(newClip);
        }

        public bool Play()
        {
            return Play(clip);
        }

        public bool Play(string name)
        {
            return Play(FindClip(name));
        }

        public void CrossFade(string name)
        {
            // Switches at once here; Unity blends from the playing clips to this one over a short
            // fade.
            Play(name);
        }

        bool Play(AnimationClip playClip)
        {
            AnimationState state = State(playClip);
            if (state == null) return false;
            foreach (AnimationState other in states.Values)
            {
                other.playing = false;
            }
            state.playing = true;
            return true;
        }

        AnimationClip FindClip(string name)
        {
            if (clip != null && clip.name == name) return clip;
            return clips.Find(c => c != null && c.name == name);
        }

        AnimationState State(AnimationClip stateClip)
        {
            if (stateClip == null) return null;
            AnimationState state;
            if (!states.TryGetValue(stateClip.name, out state))
            {
                state = new AnimationState { clip = stateClip };
                states[stateClip.name] = state;
            }
            return state;
        }

        void Update()
        {
            foreach (AnimationState state in states.Values)
            {
                if (!state.playing) continue;
                state.time += Time.deltaTime * state.speed;
                if (state.time >= state.clip.length || state.time <= 0f)
                {
                    state.time = 0f;
                    state.playing = false;
                }
            }
        }
    }
}
