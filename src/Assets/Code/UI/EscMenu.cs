/*
 * Pause menu: showing it pauses time and may show the feedback overlay, and hiding it resumes time
 * and refreshes the cursor. Its buttons quit, reload the Gameplay scene or open settings.
 */
using UnityEngine;

public class EscMenu : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
		Singleton<GameUIRoot>.Instance.FeedbackOverlay.ShowIfFirstLevelbeaten();
		Singleton<TimeManager>.Instance.OnGamePaused();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		// The feedback overlay stays visible on the title screen.
		if (!Singleton<GameUIRoot>.Instance.TitleScreenUI.gameObject.activeSelf)
		{
			Singleton<GameUIRoot>.Instance.FeedbackOverlay.Hide();
		}
		Singleton<TimeManager>.Instance.OnGameUnPaused();
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}

	public void OnExitGameClicked()
	{
		Singleton<AnalyticsManager>.Instance.OnExitGame();
		Application.Quit();
	}

	public void OnMainMenuClicked()
	{
		Application.LoadLevel("Gameplay");
	}

	public void OnSettingsClicked()
	{
		Singleton<GameUIRoot>.Instance.SettingsMenu.Show();
	}

	public void OnReturnToGameClicked()
	{
		Hide();
	}
}
