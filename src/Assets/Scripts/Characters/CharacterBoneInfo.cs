/*
 * Holds inspector references to a character's eleven main bones so other code can reach limbs,
 * torso and head without searching the hierarchy. Single getters return each bone. The plural
 * getters build a new two-element array on each call, with the left bone first and the right bone
 * second. Nothing here checks for missing references, so an unassigned slot returns null, and in
 * the arrays it sits at its left or right position.
 */
using UnityEngine;

namespace tactical.characters
{
	/// <summary>
	/// Clump bone references together
	/// </summary>
	public class CharacterBoneInfo : MonoBehaviour 
	{
		[SerializeField]
		private Transform lowerLegL;
		
		[SerializeField]
		private Transform upperLegL;
		
		[SerializeField]
		private Transform lowerLegR;
		
		[SerializeField]
		private Transform upperLegR;
		
		[SerializeField]
		private Transform lowerBody;
		
		[SerializeField]
		private Transform upperBody;
		
		[SerializeField]
		private Transform lowerArmL;
		
		[SerializeField]
		private Transform upperArmL;
		
		[SerializeField]
		private Transform lowerArmR;
		
		[SerializeField]
		private Transform upperArmR;
		
		[SerializeField]
		private Transform head;

		public Transform LowerLegL {
			get { return lowerLegL; }
		}

		public Transform UpperLegL {
			get { return upperLegL; }
		}

		public Transform LowerLegR {
			get { return lowerLegR; }
		}

		public Transform UpperLegR {
			get { return upperLegR; }
		}

		public Transform LowerBody {
			get { return lowerBody; }
		}

		public Transform UpperBody {
			get { return upperBody; }
		}

		public Transform LowerArmL {
			get { return lowerArmL; }
		}

		public Transform UpperArmL {
			get { return upperArmL; }
		}

		public Transform LowerArmR {
			get { return lowerArmR; }
		}

		public Transform UpperArmR {
			get { return upperArmR; }
		}
		
		public Transform Head {
			get { return head; }
		}

		/// <summary>
		/// A new array is made on each read; callers that keep it will not see later changes to the
		/// fields.
		/// </summary>
		public Transform[] LowerArms {
			get { return new Transform[] { lowerArmL, lowerArmR }; }
		}

		public Transform[] UpperArms {
			get { return new Transform[] { upperArmL, upperArmR }; }
		}

		public Transform[] LowerLegs {
			get { return new Transform[] { lowerLegL, lowerLegR }; }
		}

		public Transform[] UpperLegs {
			get { return new Transform[] { upperLegL, upperLegR }; }
		}
	}
}
