/*
 * Settings for sword blocking: one scale for the block area.
 */
using UnityEngine;

public class BlockSwordsUpgrade : UpgradeDescription 
{
	public float BlockAreaScale;
}
