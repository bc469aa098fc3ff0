/*
 * Passes sword cut and swing events on to the owner model, and plays the welding clip at this
 * object's transform.
 */
using UnityEngine;

public class UpperBodyAnimator : MonoBehaviour
{
	public CharacterModel OwnerModel;

	public void OnSwordCutFinished()
	{
		OwnerModel.OnSwordCutFinished();
	}

	public void OnSwordSwingStarted()
	{
		OwnerModel.OnSwordSwingStarted();
	}

	public void PlayWeldingSound()
	{
		Singleton<AudioManager>.Instance.PlayClipAtTransform
		(
			Singleton<AudioLibrary>.Instance.Welding,
			transform,
			0.0f,
			false
		);
	}
}
