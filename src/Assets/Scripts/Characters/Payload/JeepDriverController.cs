using tactical.objects.vehicles;
using UnityEngine;

namespace tactical.characters.payload
{
	// The driver sitting in a vehicle: registers with the vehicle, animates with its speed; the vehicle stops when the driver is dead.
	public class JeepDriverController : MonoBehaviour
	{
		[SerializeField]
		private Animator animatorComponent;

		private CharacterHealth healthComponent;

		private void Start()
		{
			if (animatorComponent == null)
			{
				animatorComponent = GetComponentInChildren<Animator>();
			}
			healthComponent = GetComponentInChildren<CharacterHealth>();
			Vehicle vehicle = GetComponentInParent<Vehicle>();
			if (vehicle != null)
			{
				vehicle.AssignDriver(this);
			}
		}

		public bool IsAlive()
		{
			if (!gameObject.activeInHierarchy)
			{
				return false;
			}
			SoldierBaseController soldier = GetComponentInChildren<SoldierBaseController>();
			if (soldier != null)
			{
				return soldier.IsAlive;
			}
			return healthComponent == null || healthComponent.IsAlive;
		}

		public void SetVelocity(float velocity)
		{
			if (animatorComponent != null)
			{
				animatorComponent.SetFloat("Velocity", velocity);
			}
		}
	}
}
