/*
 * Holds an image and a text for one row of pack contents.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackStoreContent : MonoBehaviour
{
    public Image image;
    public Text text;
}
