/*
 * Gives other code the UI's root RectTransform through Instance.
 */
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    public RectTransform UIRoot;
}
