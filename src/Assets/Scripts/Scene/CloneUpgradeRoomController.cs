/*
 * Each frame, presses the mover's up key while it lies on the floor after a kick and releases it
 * otherwise; the script removes itself once the mover is missing or not neutral.
 */
using UnityEngine;

public class CloneUpgradeRoomController : MonoBehaviour {
	private FirstPersonMover _firstPersonMover;

	private void Awake() {
		_firstPersonMover = GetComponent<FirstPersonMover>();
	}

	private void Update() {
		if (_firstPersonMover == null || !_firstPersonMover.IsNeutral) {
			// Passing this destroys only this component, leaving the game object and its mover in
			// place.
			Destroy(this);
		} else {
			if (_firstPersonMover.IsOnFloorFromKick()) {
				_firstPersonMover.SetUpKeyDown(true);
				return;
			}

			_firstPersonMover.SetUpKeyDown(false);
		}
	}
}
