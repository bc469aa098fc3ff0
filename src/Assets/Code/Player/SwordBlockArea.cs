/*
 * Handles two swords meeting: when this sword can cut and its block area overlaps another one,
 * each sword is told the other's owner and a block effect spawns.
 */
using UnityEngine;

public class SwordBlockArea : MonoBehaviour
{
	public SwordHitArea SwordHitArea;

	void OnTriggerEnter(Collider otherCollider)
	{
		if (!SwordHitArea.IsCuttingEnabled())
			return;

		SwordBlockArea otherSwordBlockArea = otherCollider.GetComponent<SwordBlockArea>();
		if (otherSwordBlockArea != null)
		{
			FirstPersonMover opponent = otherSwordBlockArea.SwordHitArea.Owner;

			// Nothing happens if the opponent is missing or dead, or if either owner has fallen
			// down.
			if (opponent == null || !opponent.IsAlive() || opponent.HasFallenDown() || SwordHitArea.Owner.HasFallenDown())
				return;
			
			SwordHitArea.OnCollidedWithSword(opponent);
			otherSwordBlockArea.SwordHitArea.OnCollidedWithSword(SwordHitArea.Owner);
			// This averages the four edge points, which gives a spot between both blades.
			Vector3 contactPoint = (SwordHitArea.EdgePoint1.position + SwordHitArea.EdgePoint2.position +
				                    otherSwordBlockArea.SwordHitArea.EdgePoint1.position + otherSwordBlockArea.SwordHitArea.EdgePoint2.position) * 0.25f;
			Singleton<AttackManager>.Instance.CreateSwordBlockVFX(contactPoint);
		}
	}
}
