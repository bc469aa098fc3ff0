/*
 * Makes shared materials pulse. The manager's Update advances each entry, which moves a value back
 * and forth between 0 and 1 and blends its two glow intensities into the material's _GlowAmount.
 */
using UnityEngine;
using System;


[Serializable]
public class VoxelMaterialGlowPulse
{
	public Material SharedMaterial;
	public float GlowIntensity1, GlowIntensity2;
	public float PulseDuration;

	private float _pulseValue;
	private int _pulseDirection = 1; // moving forward

	public void UpdateGlowValue()
	{
		// With a PulseDuration of 2, one sweep from 0 to 1 takes 2 seconds, so a full pulse takes
		// 4.
		_pulseValue += (_pulseDirection * Time.deltaTime) / PulseDuration;
		if (_pulseValue > 1f)
		{
			_pulseDirection = -1;
			_pulseValue = 1f;
		}
		else if (_pulseValue < 0f)
		{
			_pulseDirection = 1;
			_pulseValue = 0f;
		}

		SharedMaterial.SetFloat("_GlowAmount", GlowIntensity1 * _pulseValue + GlowIntensity2 * (1 - _pulseValue));
	}
}

public class VoxelMaterialManager : Singleton<VoxelMaterialManager>
{
	public VoxelMaterialGlowPulse[] PulsingMaterials;

	void Update()
	{
		for (int i = 0; i < PulsingMaterials.Length; i++)
		{
			PulsingMaterials[i].UpdateGlowValue();
		}
	}
}
