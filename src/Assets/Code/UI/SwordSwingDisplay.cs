/*
 * Each frame, turns the sword indicator by the cursor movement and sizes the side strike ring.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwordSwingDisplay : MonoBehaviour 
{
	public RectTransform SwordIndicatorTransform;
	public RectTransform SwordRingTransform;

	void Update()
	{
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if (player == null)
		{
			return;
		}

		float cursorMovementSum = player.GetHorizontalCursorMovementSum();
		SwordIndicatorTransform.localEulerAngles = new Vector3(0, 0, 90.0f + cursorMovementSum);
		// The fill is twice the angle over 360. An angle of 45 gives 0.25, a 90 degree arc, which
		// is then turned by the same 45.
		SwordRingTransform.GetComponent<Image>().fillAmount = (player.RotationForSideStrike * 2.0f / 360.0f);
		SwordRingTransform.localEulerAngles = new Vector3(0, 0, player.RotationForSideStrike);
	}
}
