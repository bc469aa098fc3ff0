/*
 * Settings for projectile blocking: the covered angle and nearest-target deflection.
 */
using UnityEngine;

public class BlockProjectilesUpgrade : UpgradeDescription 
{
	public float CoveredAngleFromCenter;
	public bool DeflectAtNearestTarget;
}
