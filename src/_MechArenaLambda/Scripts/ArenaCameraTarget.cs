/*
 * Marks a camera pose: the transform gives position and rotation, and TargetFieldOfView gives the
 * lens angle.
 */
using UnityEngine;

public class ArenaCameraTarget : MonoBehaviour
{
	public float TargetFieldOfView;

}
