/*
 * Base for AI behaviours: reports its destruction to AIManager and offers an overridable death
 * hook.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
    protected virtual void OnDestroy()
    {
        Singleton<AIManager>.Instance.OnAIControllerDestroyed(this);
    }

    public virtual void OnDeath()
    {

    }
}
