/*
 * Drives a deer's wandering on a NavMeshAgent. A self-restarting SetWaypoint coroutine picks each
 * destination after a random idle delay, and Update maps the remaining path distance to speed and
 * animator flags. A rifle reload makes the deer flee to escapeWaypoint for a cooldown before
 * wandering resumes, and the animator's dead flag shuts it down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using tactical.objects.weapons;

public class DeerBrain : MonoBehaviour {
    [HideInInspector]
    public bool stopToGrace = false;
    public bool RandomiseWPs = false;
    public bool neverRun = false;
    public float minIdle = 0f;
    public float maxIdle = 5f;
    public List<GameObject> waypoints;
    //HIDDEN PUBLICS
    [HideInInspector]
    public List<GameObject> waypointsStorage;
    public GameObject escapeWaypoint;
    NavMeshAgent agent;
    int currentIndex = 0;
    int rndDestination = 0;
    int previousWp = 0;
    bool scared = false;
    float startSpeed;
    bool haveWp = false;

    public float runDistTrigger = 20f;
    public float walkDistTrigger = 0.1f;
    [HideInInspector]
    public Animator animator;
    public string walkingBoolName = string.Empty;
    public string runBoolName = string.Empty;
    public float scaredCooldown = 20f;

    void Start () {
        //ANIMATOR**************
        animator = this.gameObject.GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent> ();
        startSpeed = agent.speed;
        // Adds to the existing storage list before any waypoint is removed.
        for (var i=0; i < waypoints.Count; i++) {
            waypointsStorage.Add(waypoints[i].gameObject);
        }

        if (waypoints.Count > 0) {
            StartCoroutine ("SetWaypoint", rndTime());
        }

    }
    /// <summary>
    /// Waits, sets the next destination, then starts itself again by name, so one call begins a
    /// chain that runs until StopAllCoroutines ends it.
    /// </summary>
    IEnumerator SetWaypoint (float time) {
        yield return new WaitForSeconds (time);
        if (RandomiseWPs) {
            var temp = randomiseWPs ();
            agent.SetDestination (temp.transform.position);
            // Removing the picked waypoint means each one is visited once before randomiseWPs
            // refills the list.
            waypoints.Remove (temp);

        } else {
            // Wraps after the last waypoint, so with 3 waypoints the index runs 0, 1, 2, 0.
            if (currentIndex == waypoints.Count) {
                currentIndex = 0;
            }
            agent.SetDestination (waypoints [currentIndex].transform.position);
            currentIndex = currentIndex + 1;
        }
        StartCoroutine ("SetWaypoint", rndTime());

    }

    GameObject randomiseWPs () {
        if(waypoints.Count == 0 ){
            transferWaypoints();
        }
        var rndDestination = UnityEngine.Random.Range (0, waypoints.Count);
        return waypoints[rndDestination].gameObject;
    }
    
    void transferWaypoints(){
        for (var i=0; i < waypointsStorage.Count; i++) {
            waypoints.Add(waypointsStorage[i].gameObject);
        }
    }

    void Update() {
        if(scared == false){
            // With the default triggers, 25 units left runs at speed 10, 5 units walks at the
            // start speed, and 0.1 or less stops walking.
            if(neverRun == false && agent.remainingDistance > runDistTrigger) {
                agent.speed = 10;
                animator.SetBool(runBoolName, true);
                animator.SetBool("grace", false);
               
            }else if (agent.remainingDistance > walkDistTrigger) {
                agent.speed = startSpeed;
                animator.SetBool(walkingBoolName, true);
                animator.SetBool(runBoolName, false);
                animator.SetBool("grace", false);
            } else if (agent.remainingDistance <= 0.1f) {
                animator.SetBool(walkingBoolName, false);
                if (stopToGrace == true) {
                    animator.SetBool("grace", true);
                }

            }
        }
        // The scared check keeps this from firing every frame, and stopping coroutines ends the
        // wander chain.
        if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_RELOAD && scared == false) {
            StopAllCoroutines();
            scared = true;
            StartCoroutine("ScaredCooldown");
        }
        // Disabling this component stops Update, so the kill counter is raised only once.
        if (animator.GetBool("dead")) {
			agent.Stop();
			AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.DeersKilled);
            GetComponent<NavMeshAgent> ().enabled = false;
            GetComponent<DeerBrain>().enabled = false;
        }
    }

    /// <summary>
    /// While scared is set, Update skips the distance logic; after the cooldown the normal speed is
    /// restored and wandering restarts.
    /// </summary>
    IEnumerator ScaredCooldown() {
        animator.SetBool(runBoolName, true);
        animator.SetBool("grace", false);
        agent.speed = 10;
        agent.SetDestination(escapeWaypoint.transform.position);
        yield return new WaitForSeconds(scaredCooldown);
        scared = false;
        agent.speed = startSpeed;
        animator.SetBool(runBoolName, false);
        StartCoroutine("SetWaypoint", rndTime());
    }

    public float rndTime() {
        var time = UnityEngine.Random.Range(minIdle, maxIdle);
	    return time;
    }
}
