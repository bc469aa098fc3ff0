using UnityEngine;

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
        Transform newPrefab = Instantiate(SwordBlockVFXPrefab);
        newPrefab.position = position;
    }

    public void CreateSwordHitVFX(Vector3 position)
    {
        Transform newPrefab = Instantiate(SwordHitVFXPrefab);
        newPrefab.position = position;
    }

    public int GetNextAttackID()
    {
        return _globalAttackCounter++;
    }
}
