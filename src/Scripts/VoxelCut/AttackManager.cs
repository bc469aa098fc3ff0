using UnityEngine;

/// <summary>
/// Holds shared attack settings and effects, spawns block and hit effect prefabs at a world
/// position, and hands out attack IDs.
/// </summary>
public class AttackManager : Singleton<AttackManager>
{
    public float VoxelCutDuration;
    public float KickEneryCost = 1;
    public Transform SwordBlockVFXPrefab;
    public Transform SwordHitVFXPrefab;
    public Color HitColor;

    private int _globalAttackCounter;

    public void CreateSwordBlockVFX(Vector3 position)
    {
        Transform blockVFX = Instantiate(SwordBlockVFXPrefab);
        blockVFX.position = position;
    }

    public void CreateSwordHitVFX(Vector3 position)
    {
        Transform hitVFX = Instantiate(SwordHitVFXPrefab);
        hitVFX.position = position;
    }

    public int GetNextAttackID()
    {
        // Post-increment returns the current value and then advances, so IDs start at 0 and each
        // call gets a new one.
        return _globalAttackCounter++;
    }
}
