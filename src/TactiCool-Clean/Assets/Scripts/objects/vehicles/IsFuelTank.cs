using UnityEngine;

namespace tactical.objects.vehicles
{
	// Marks a destructible as a fuel tank (VehicleHealth counts it for the achievements)
	public class IsFuelTank : MonoBehaviour
	{
	}
}
