/*
 * Polls each frame and destroys its game object once the attached particle system, children
 * included, is no longer alive.
 */
using UnityEngine;


namespace tactical.misc
{
	public class ParticleDestroy : MonoBehaviour
	{
		ParticleSystem particleSystemComponent;
		
		
		void Start ()
		{
			particleSystemComponent = GetComponent <ParticleSystem> ();
		}

		
		void Update ()
		{
			if (!particleSystemComponent.IsAlive ())
			{
				Destroy (gameObject);
			}
		}
	}
}
