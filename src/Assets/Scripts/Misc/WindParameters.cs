/*
 * Holds a wind vector that can be set in the inspector or through CurrentWindVector.
 */
using UnityEngine;

namespace tactical.misc
{
	public class WindParameters : MonoBehaviour
	{
		[SerializeField] Vector3 windVector = new Vector3(0.1f, 0.0f, 0.0f);

		public Vector3 CurrentWindVector
		{
			get { return windVector; }
			set { windVector = value; }
		}
	}
}
