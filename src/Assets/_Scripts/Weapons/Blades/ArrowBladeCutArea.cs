using UnityEngine;

/// <summary>
/// The cutting edge of an arrow: when it cuts a robot, it sounds as an arrow's impact in place of a sword's.
/// </summary>
public class ArrowBladeCutArea : BladeCutArea
{
    protected override void onStruckOpponent(FirstPersonMover limbOwner)
    {
        if (!_hasPlayedCuttingSoundForAttack)
        {
            _hasPlayedCuttingSoundForAttack = true;
            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ArrowImpactCut, transform);
        }
    }
}
