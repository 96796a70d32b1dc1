// Stand-in for UnityEngine.Coroutine, YieldInstruction and WaitForSeconds: a routine stepped once a frame
// that waits a frame (null), game time (WaitForSeconds) or another coroutine's end.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool stopped;
        internal bool done;
        int waitFrame;
        float waitUntil;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready
        {
            get
            {
                if (stopped || done) return false;
                if (waitFor != null) return waitFor.done;
                return Player.frameCount > waitFrame && Time.time >= waitUntil;
            }
        }

        internal void Step()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            object current = routine.Current;
            waitFrame = Player.frameCount;
            waitUntil = 0f;
            // Any other yielded value waits one frame here, a WaitForEndOfFrame included, which
            // Unity resumes late in the same frame.
            waitFor = current as Coroutine;
            WaitForSeconds wait = current as WaitForSeconds;
            if (wait != null) waitUntil = Time.time + wait.seconds;
        }
    }
}
