/*
 * Settings for unbalancing opponents: recovery multiplier, block and strike reactions, and a
 * continue flag.
 */
using UnityEngine;

public class UnbalanceOpponentUpgrade : UpgradeDescription 
{
	public float RecoveryMultiplier = 1.0f;
	public BlockReaction BlockReaction;
	public BlockReaction StrikeReaction;
	public bool ContinueStrike;
}
