/*
 * Plays the robot footstep clip at the owner model's position each time OnFootDown is called.
 */
using UnityEngine;

public class MechLegsAnimator : MonoBehaviour
{
	public CharacterModel OwnerModel;

	public void OnFootDown()
	{
		Singleton<AudioManager>.Instance.PlayClipAtPosition
		(
			Singleton<AudioLibrary>.Instance.FootstepRobot, // Audio clip
			OwnerModel.transform.position,
			0.0f,
			false
		);
	}
}
