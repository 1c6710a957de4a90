/*
 * When this object is disabled, activates every object in one list and then deactivates every
 * object in the other, in that order.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnDisabled : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> activateList;

    [SerializeField]
    private List<GameObject> deactivateList;

    private void OnDisable()
    {
        for (int i = 0; i < activateList.Count; ++i)
        {
            activateList[i].SetActive(true);
        }

        for (int i = 0; i < deactivateList.Count; ++i)
        {
            deactivateList[i].SetActive(false);
        }
    }
}
