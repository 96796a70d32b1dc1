/*
 * On start, logs each keyframe of the assigned tween's curve, then replaces it with a curve rising
 * from 0 at time 0 to 1 at time 1, both tangents zero.
 */
using UnityEngine;

public class TestD : MonoBehaviour {
    public TweenPosition tweenPosition;

    public TestD()
    {

    }

    // Use this for initialization
    void Start () {
        // tweenPosition must be assigned before Start runs.
        for (int i=0;i<tweenPosition.animationCurve.keys.Length;i++)
        {
            Keyframe k = tweenPosition.animationCurve.keys[i];
            Debug.Log("Time:" + k.time + " Value:" + k.value + " InTangent:" + k.inTangent + " OutTangent:" + k.outTangent + " Mode:" + k.tangentMode);
        }
        // Logging comes first, so the output shows the curve as it was before this replacement.
        tweenPosition.animationCurve = new AnimationCurve(new Keyframe[]
            {
                new Keyframe(0,0,0,0),
                new Keyframe(1,1,0,0)
            }
        );
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
