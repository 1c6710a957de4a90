/*
 * Builds sagging cables between pylons, in edit mode as well as play mode. ConnectTheCables
 * gathers each pylon's child anchors, creates one LineRenderer per anchor of a pylon and then
 * places its vertices. Anchors are stored pylon by pylon, so their index is pylon *
 * anchorsPerPylon + x, and every pylon needs the same number of children in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CableScript : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public List<GameObject> pylonList;
    public List<LineRenderer> cableList;

    public int cableResolution = 10;
    public List<GameObject> CableAnchorList;

    public float cableSlack = 5.0f;
    public List<float> spacing;
    public List<float> distance;
    public List<Vector3> direction;

    void ClearLists()
    {
        // PositionCables reads distance[i] right after adding to it, which only lines up if these
        // lists start empty.
        CableAnchorList.Clear();
        distance.Clear();
        spacing.Clear();
        direction.Clear();
    }

    void DestroyCables()
    {
        foreach(LineRenderer i in cableList)
        {
            // DestroyImmediate is needed because Destroy cannot remove objects outside play mode.
            DestroyImmediate(i.gameObject);
        }

        cableList.Clear();
    }

    public void ConnectTheCables()
    {
        ClearLists();

        for (int i = 0; i < pylonList.Count; i++)
        {
            foreach(Transform j in pylonList[i].transform)
            {
                CableAnchorList.Add(j.gameObject);
            }
        }

        CreateCables();
    }

    void CreateCables()
    {
        DestroyCables();

        // Creates one cable per anchor on a pylon: 3 pylons with 2 anchors each give 6 anchors and
        // 2 cables, each with cableResolution vertices per gap.
        for (int i = 0; i < CableAnchorList.Count/pylonList.Count; i++)
        {
            LineRenderer cable = Instantiate(lineRenderer, CableAnchorList[i].transform.position, CableAnchorList[i].transform.rotation);
            cableList.Add(cable);
            cable.transform.SetParent(CableAnchorList[i].transform);
        }

        PositionCables();

    }

    void PositionCables()
    {
        int cableAmount = (cableResolution) / (pylonList.Count - 1);
        int cableAmount2 = CableAnchorList.Count / pylonList.Count;

        for (int i = 0; i < CableAnchorList.Count - cableAmount2; i++)
        {
            distance.Add((CableAnchorList[i].transform.position - CableAnchorList[i + cableAmount2].transform.position).magnitude);
            spacing.Add(distance[i] / (cableResolution - 1));
            direction.Add((CableAnchorList[i+ cableAmount2].transform.position - CableAnchorList[i].transform.position).normalized);
        }

        for (int i = 0; i < cableList.Count; i++)
        {
            cableList[i].SetVertexCount((cableResolution) * (pylonList.Count - 1));
        }

        for (int y = 0; y < pylonList.Count - 1; y++)
        {
            for (int x = 0; x < cableAmount2; x++)
            {
                for (int i = 0; i < cableResolution; i++)
                {
                    // t runs from 0 to 0.5, so the sine's argument runs from 0 to π and the sag is
                    // 0 at both anchors and cableSlack midway. With resolution 10, i = 9 gives
                    // sin(π) = 0.
                    float tTest = ((float)i * 0.5f) / (float)(cableResolution - 1);

                    float rad = tTest * Mathf.PI * 2.0f;

                    float sinus = Mathf.Sin(rad) * cableSlack;

                    Vector3 thanksForTheRope = new Vector3(0, sinus, 0);

                    int a = y * cableAmount2 + x;
                    // spacing is the gap length divided by (cableResolution - 1), so the last
                    // vertex of each gap lands on the next pylon's anchor.
                    cableList[x].SetPosition(y * cableResolution + i, CableAnchorList[a].transform.position + ((float)i) * direction[a] * (spacing[a]) - (thanksForTheRope));
                }
            }
        }
    }
}
