/*
 * Destroys every child of a transform; Unity removes them at the end of the frame.
 */
using UnityEngine;

public static class TransformUtils
{
    public static void DestroyAllChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(parent.GetChild(i).gameObject);
        }
    }
}
