using UnityEngine;

/// <summary>
/// Stops the particle system once the given number of seconds has passed since Start.
/// </summary>
public class ParticleStopPlay : MonoBehaviour {

    ParticleSystem particle;
    public float time;
    float timeNote;
	// Use this for initialization
	void Awake ()
    {
        particle = GetComponent<ParticleSystem>();
	}
	
    void Start()
    {
        timeNote = Time.time;
    }

	// Update is called once per frame
	void Update ()
    {
	    if(particle != null)
        {
                // Stop is called again every frame after the time passes, which leaves the system
                // stopped.
                if(Time.time - timeNote >= time)
                {
                    particle.Stop();
                }
        }
	}
}
