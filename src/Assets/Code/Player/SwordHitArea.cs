using UnityEngine;

/// <summary>
/// The cutting edge of a robot's sword: tells its owner when it cuts an opponent or meets another sword, draws its trail
/// while it cuts and makes the hit effect where it strikes.
/// </summary>
public class SwordHitArea : BladeCutArea
{
    public FirstPersonMover Owner;

    protected override void Update()
    {
        base.Update();
        if (_isCuttingEnabled)
        {
            Singleton<SwordLineRenderManager>.Instance.AddPoints(_attackID, EdgePoint1.position, EdgePoint2.position);
        }
    }

    protected override void onStruckOpponent(FirstPersonMover limbOwner)
    {
        Singleton<AttackManager>.Instance.CreateSwordHitVFX((EdgePoint1.position + EdgePoint2.position) * 0.5f);
        Owner.OnStruckOpponent(limbOwner, _attackID);
    }

    public void OnCollidedWithSword(FirstPersonMover opponent)
    {
        Owner.OnSwordHitSword(opponent);
    }
}
