using UnityEngine;

/// <summary>
/// Forwards the robot Animator's animation events to the station. Method names must match the
/// events on the clips.
/// </summary>
public class UpgradeRobotAnimator : MonoBehaviour {

	//---
	// Editor Properties
	//---
	public UpgradeStation UpgradeStation;


	//---
	// Member Methods
	//---
	// Animation Event
	public void ReparentPlayerCamera() {
		UpgradeStation.ReparentPlayerCamera();
	}


	// Animation Event
	public void StartWelding() {
		Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.Welding, transform, 0.0f, false);
	}


	// Animation Event
	public void StopWelding() {
	}


	// Animation Event
	public void ReleasePlayerAfterUpgrade() {
		UpgradeStation.ReleasePlayerAfterUpgrade();
	}


	// Animation Event
	public void ReleasePlayerAfterClone() {
		UpgradeStation.ReleasePlayerAfterClone();
	}
}
