/*
 * Counts timeToTarget down by the frame time every Update, and once it reaches zero or below it
 * collects all colliders inside a sphere of damageRadius centred on impactPos.
 */
using UnityEngine;

public class GunShipProjectile : MonoBehaviour {

    public Vector3 impactPos { get; set; }

    public float timeToTarget { get; set; }

    [SerializeField]
    private float damageRadius;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        timeToTarget -= Time.deltaTime;
        if(timeToTarget <= .0f)
        {
            Collider[] cols = Physics.OverlapSphere(impactPos, damageRadius);
            for (int i = 0; i < cols.Length; ++i )
            {

            }
        }
	}
}
