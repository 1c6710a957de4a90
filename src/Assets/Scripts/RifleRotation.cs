/*
 * Each frame turns this object to face aimAtTransform.
 */
using UnityEngine;

namespace tactical.characters
{
	public class RifleRotation : MonoBehaviour
	{
		[SerializeField]
		private Transform aimAtTransform;

		private void Awake()
		{
		}

		private void Update()
		{	
            transform.LookAt(aimAtTransform);
		}
	}
}
