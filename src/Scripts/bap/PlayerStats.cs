/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;


namespace tactical.gamemode
{
	public class PlayerStats : MonoBehaviour
	{
	}
}
