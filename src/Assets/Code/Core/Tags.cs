/*
 * Holds the tag string that marks environment colliders, such as floors.
 */
using UnityEngine;

public class Tags
{
	public const string Environment = "Environment";
}
