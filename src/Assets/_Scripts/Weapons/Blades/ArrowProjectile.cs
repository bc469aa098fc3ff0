/*
 * Gives a flying projectile a cutting blade. Cutting turns on at launch with the shooter immune,
 * and it turns off when the projectile goes inactive. After a deflection, the touched volumes are
 * cleared, cutting pauses for 0.05 s, and the immunity is dropped.
 */
using UnityEngine;

public class ArrowProjectile : Projectile
{
	public BladeCutArea BladeCutArea;
	public Transform BladeTransform;

	public override void SetInactive()
	{
		base.SetInactive();

		BladeCutArea.SetSwordCuttingEnabled(false);
	}

	public override void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
	{
		base.StartFlying(startPosition, flyDirection, makeFlyBySound, owner);

		BladeCutArea.SetSwordCuttingEnabled(true);
		BladeCutArea.SetImmuneCharacter(owner);
	}

	protected override void OnProjectileDeflected()
	{
		BladeCutArea.ClearVolumesTouched();
		BladeCutArea.TemporarilyDisableCutting(0.05f);
		BladeCutArea.SetImmuneCharacter(null);
	}

	public void SetBladeWidth(float scale)
	{
		// A scale of 3 gives (3, 1, 1.5); the depth never falls below 1.
		BladeTransform.localScale = new Vector3(scale, 1, Mathf.Max(1, scale * 0.5f));
	}
}
