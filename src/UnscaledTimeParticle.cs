/*
 * Steps the particle system and its children by unscaled time each frame, so it plays during
 * pause.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class UnscaledTimeParticle : MonoBehaviour
{
	void Start ()
    {
	
	}
	
	void Update ()
    {
        GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
    }
}
