/*
 * Draws a line from this object to the continent and keeps a spawned marker particle on it,
 * showing both only while the canvas group is fully opaque.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILinerendererWarEffort : MonoBehaviour {

    public CanvasGroup canvasGroup;

    public GameObject markerParticle;
    GameObject tempParticle;
    public Transform continent;
    UnityEngine.UI.Extensions.UILineRenderer linerenderer;
    LineRenderer properLinerenderer;
private void Start()
{
    linerenderer = gameObject.GetComponent<UnityEngine.UI.Extensions.UILineRenderer>();
   properLinerenderer = gameObject.GetComponent<LineRenderer>();
    tempParticle = Instantiate(markerParticle);
    tempParticle.transform.SetParent(transform);
    tempParticle.transform.position = continent.position;
}
private void Update()
    {
        // Exact equality, so any partial alpha such as 0.99 during a fade hides the line and the
        // marker.
        if (canvasGroup.alpha == 1)
        {
            properLinerenderer.enabled = true;
            tempParticle.SetActive(true);
        }
        else
        {
            properLinerenderer.enabled = false;
            tempParticle.SetActive(false);
        }
        // Endpoints refresh every frame even while hidden, so the line is current when it
        // reappears.
        properLinerenderer.SetPosition(0, transform.position);
        properLinerenderer.SetPosition(1, continent.position);
        tempParticle.transform.position = continent.position;
    }
    Vector2 CalculateObjectPos()
    {
        // Assigning to Vector2 drops the world z, so the viewport point is computed with z at 0.
        Vector2 position = continent.position;
        Vector2 positionNormalized = Camera.main.WorldToViewportPoint(position);

        return positionNormalized;
    }
}
