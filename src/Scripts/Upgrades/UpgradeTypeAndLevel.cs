/*
 * An editor-serializable pair of an upgrade type and a level, defaulting to 1.
 */
using UnityEngine;
using System;

[Serializable]
public class UpgradeTypeAndLevel {
	public UpgradeType UpgradeType;
	public int Level = 1;
}
