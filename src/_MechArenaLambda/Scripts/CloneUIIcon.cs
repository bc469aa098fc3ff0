/*
 * Component type of the icon prefab that CloneUI creates for each clone.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloneUIIcon : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
