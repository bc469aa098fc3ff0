/*
 * Upgrade description that carries one integer value.
 */
using UnityEngine;

public class SingleValueUpgrade : UpgradeDescription 
{
	public int Value;
}
