/*
 * Serializable tier settings: tier, label text, colour, round count (-1 has no end) and sprite.
 */
using UnityEngine;

[System.Serializable]
public class EndlessTierDescription
{
	public DifficultyTier Tier;
	public string TierDescription;
	public Color TextColor;
	public int NumRounds;
	public Sprite LabelSprite;
}
