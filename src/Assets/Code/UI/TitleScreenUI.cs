/*
 * Title screen: showing it hides the credits, writes the version label, checks for a newer version
 * and plays the riser clip. Its buttons start story or endless games, open settings or credits, or
 * quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenUI : MonoBehaviour
{
	public CreditsUI CreditsUI;
	public Text VersionLabel;
	public NewVersionPanel NewVersionPanel;

	public void PlayExplosionAudio()
	{
		// Plays the first clip of the mortar explosion set.
		Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.MortarExplosion[0], 0);
	}

	public void PlayCloneDroneAudio()
	{
		Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.CloneDroneIntro, 0);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		CreditsUI.Hide();
		VersionLabel.text = "Version: " + Singleton<VersionNumberManager>.Instance.GetVersionString();
		// Hidden first, so the panel appears only if the remote check finds a newer version.
		NewVersionPanel.Hide();
		NewVersionPanel.ShowIfNewerVersion();

		Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.CloneDroneRiser, 0.0f);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnPlayStoryButtonClicked()
	{
		Singleton<GameFlowManager>.Instance.StartStoryModeGame();
	}

	public void OnPlayEndlessButtonClicked()
	{
		Singleton<GameFlowManager>.Instance.StartEndlessModeGame();
	}

	public void OnOptionsButtonClicked()
	{
		Singleton<GameUIRoot>.Instance.SettingsMenu.Show();
	}

	public void OnExitButtonClicked()
	{
		Singleton<AnalyticsManager>.Instance.OnExitGame();
		Application.Quit();
	}

	public void OnCreditsButtonClicked()
	{
		CreditsUI.Show();
	}
}
