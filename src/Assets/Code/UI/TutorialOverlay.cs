/*
 * Tutorial popup that pauses time and enables the cursor while shown. OK closes it and resumes
 * time, while Hide only deactivates it.
 */
using UnityEngine;

public class TutorialOverlay : MonoBehaviour
{
	public void OnOKClicked()
	{
		gameObject.SetActive(false);
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
		Singleton<TimeManager>.Instance.OnGameUnPaused();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		Singleton<TimeManager>.Instance.OnGamePaused();
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}
}
