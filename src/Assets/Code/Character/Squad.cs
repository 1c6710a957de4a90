using System.Collections.Generic;
using UnityEngine;

namespace tactical.characters.soldier
{
	// A group of prototype soldiers (the listed ones, or the soldiers below this object) that map triggers move together.
	public class Squad : MonoBehaviour
	{
		public List<SoldierController> squadMembers = new List<SoldierController>();

		private void Awake()
		{
			if (squadMembers.Count == 0)
			{
				squadMembers.AddRange(GetComponentsInChildren<SoldierController>(true));
			}
			foreach (SoldierController member in squadMembers)
			{
				if (member != null)
				{
					member.mySquad = this;
				}
			}
		}
	}
}
