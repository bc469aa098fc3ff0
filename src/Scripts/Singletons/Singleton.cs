using UnityEngine;

/// <summary>
/// A manager of which the scene holds one: the last one awoken is reachable through Instance.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    public virtual void Awake()
    {
        Instance = this as T;
    }
}
