/*
 * Hides its own GameObject once the watched object's health falls below minHealth. Start looks for
 * VehicleHealth first and otherwise CharacterHealth; with neither it logs a message and stays
 * inert. Update skips the check while the watched object is inactive.
 */
using UnityEngine;
using tactical.characters;
using tactical.objects.vehicles;
public class HPStateObjectiveFailure : MonoBehaviour {

	[SerializeField]
	private GameObject obj;
	[SerializeField]
	private float minHealth;
	/// <summary>
	/// Selects which health component Update reads.
	/// </summary>
	private bool isCharacter;
	private bool youFailedToCreateThis = false;
	private CharacterHealth characterHealth;
	private VehicleHealth vehicleHealth;

	// Use this for initialization
	void Start () 
	{
		vehicleHealth = obj.GetComponent<VehicleHealth>();
		if(vehicleHealth == null)
		{
			characterHealth = obj.GetComponent<CharacterHealth>();
			if(characterHealth == null)
			{
				Debug.Log(base.gameObject.name + ": This object doesnt contain either CharacterHealth or VehicleHealth");
				youFailedToCreateThis = true;
			}
			else
			{
				isCharacter = true;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(youFailedToCreateThis){return;}
		if(!obj.activeSelf){return;}
		if(isCharacter)
		{
			if(characterHealth.Health < minHealth)
			{
				base.gameObject.SetActive(false);
			}
		}
		else 
		{ 
			if(vehicleHealth.health < minHealth)
			{
				base.gameObject.SetActive(false);
			}
		}
	}
}
