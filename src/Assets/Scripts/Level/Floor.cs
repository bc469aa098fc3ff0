/*
 * Component with empty Start and Update, so adding it changes no behaviour.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
