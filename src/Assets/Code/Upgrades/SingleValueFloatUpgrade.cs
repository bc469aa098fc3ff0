/*
 * Upgrade description that carries one float value.
 */
using UnityEngine;

public class SingleValueFloatUpgrade : UpgradeDescription 
{
	public float Value;
}
