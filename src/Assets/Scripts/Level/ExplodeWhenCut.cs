using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;

/// <summary>
/// This needs a lot of hacks, I didn't plan for as many explosions as there became:
/// - Cannon needs to hide unconnected body parts from camera, or body parts black out
/// - Needs a new explosion method that can consider which body part it hit, and apply the debris and explosion there
/// </summary>
public class ExplodeWhenCut : MonoBehaviour
{
    public Transform ExplosionVFXPrefab;
    public Transform ExplosionSpawnPoint;
    public Character OwnerCharacter;
    public float ExplosionRadius;
    public MechBodyPart[] BodyPartsToExplode;
    public MechBodyPart[] BodyPartsToHide;
    public ExplodeWhenCut[] OthersRequiredToKill;

    [Tooltip("If greater than 0, this body part will kill it's owner character on explosion. Used for mortar enemies.")]
    public float KillingExplosionRadius = -1f;

    private bool _isExploded;

    private void Start()
    {
        MechBodyPart  bodyPart = GetComponent<MechBodyPart>();
        bodyPart.BodyPartDamaged += onBodyPartDamaged;
    }

    /// <summary>
    /// Lets code trigger the same explosion path as body part damage, as MortarWalker does for a
    /// cut crystal.
    /// </summary>
    public void Explode(int attackID, Vector3 impactDirection)
    {
        onBodyPartDamaged(attackID, impactDirection);
    }

    public bool IsExploded()
    {
        return _isExploded;
    }

    private void onBodyPartDamaged(int attackID, Vector3 impactDirection)
    {
        // The flag is set and the handler detached first, so later damage events no longer reach
        // this. Parts listed in each other's OthersRequiredToKill also see this one as exploded.
        _isExploded = true;
        MechBodyPart bodyPart = GetComponent<MechBodyPart>();
        bodyPart.BodyPartDamaged -= onBodyPartDamaged;

        // The owner dies only once every part in OthersRequiredToKill has exploded. An empty array
        // kills at once.
        bool shouldKillEnemy = true;
        for (int i = 0; i < OthersRequiredToKill.Length; i++)
        {
            if (!OthersRequiredToKill[i].IsExploded())
            {
                shouldKillEnemy = false;
            }
        }
        if (shouldKillEnemy)
        {
            OwnerCharacter.Kill();
        }

        // Explosion VFX
        Transform explosionParent = Instantiate(ExplosionVFXPrefab);
        explosionParent.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
        explosionParent.position = ExplosionSpawnPoint.position;
        Singleton<AudioManager>.Instance.PlayClipAtPosition(
            Singleton<AudioLibrary>.Instance.MortarWalkerExplosion,
            ExplosionSpawnPoint.position,
            0f,
            false
        );

        // Explode body part
        for (int i = 0; i < BodyPartsToHide.Length; i++)
        {
            BodyPartsToHide[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < BodyPartsToExplode.Length; i++)
        {
            // The larger killing radius applies only to the explosion that kills the owner.
            float explosionRadius = KillingExplosionRadius > 0f && shouldKillEnemy
                ? KillingExplosionRadius
                : ExplosionRadius;

            Batch explosionBatch = BodyPartsToExplode[i].GetComponent<Volume>().Explode(
                explosionParent.position,
                explosionRadius,
                0,
                Exploder.ExplodeValueFilterOperation.GreaterThanOrEqualTo
            );

            // Convert from PicaVoxel.Voxel to PicaVoxel.PicaVoxelPoint
            var voxelPoints = new List<PicaVoxelPoint>();
            for (int j = 0; j < explosionBatch.Voxels.Count; j++)
            {
                voxelPoints.Add(explosionBatch.Voxels[j].ArrayPosition);
            }
            // Voxels removed by the blast are passed on as a cut so loose segments break away.
            BodyPartsToExplode[i].DisconnectSegmentsAfterCut(voxelPoints, attackID, impactDirection, true);
        }
    }
}
