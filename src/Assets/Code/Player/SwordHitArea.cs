using UnityEngine;

/// <summary>
/// The cutting edge of a robot's sword: tells its owner when it cuts an opponent or meets another sword.
/// </summary>
public class SwordHitArea : BladeCutArea
{
    public FirstPersonMover Owner;

    protected override void onStruckOpponent(FirstPersonMover limbOwner)
    {
        Owner.OnStruckOpponent(limbOwner, _attackID);
    }

    public void OnCollidedWithSword(FirstPersonMover opponent)
    {
        Owner.OnSwordHitSword(opponent);
    }
}
