/*
 * Settings for the jetpack: energy drain and minimum, speed, acceleration time and gravity.
 */
using UnityEngine;

public class JetpackUpgrade : UpgradeDescription 
{
	public float EnergyDrainPerSecond;
	public float TravelVelocity;
	public float MinEnergyToActivate;
	public float AccelerationTime;
	public bool DisableGravity;
}
