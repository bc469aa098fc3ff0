/*
 * Shows feedback prompts only after the first level has been beaten: the full panel until feedback
 * has been sent, and after that just the small button.
 */
using UnityEngine;

public class FeedbackOverlay : MonoBehaviour
{
	public GameObject SmallFeedbackButton;
	public GameObject FeedbackPanel;

	public void ShowIfFirstLevelbeaten()
	{
		if (Singleton<MetagameProgressManager>.Instance.HasBeatenFirstLevelOnce())
		{
			gameObject.SetActive(true);
			SmallFeedbackButton.SetActive(Singleton<SettingsManager>.Instance.HasSentFeedback());
			FeedbackPanel.SetActive(!Singleton<SettingsManager>.Instance.HasSentFeedback());
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnFeedbackButtonClicked()
	{
		// LaunchFeedbackForm records the feedback as sent first, so the refresh below swaps the
		// panel for the small button.
		LaunchFeedbackForm();
		SmallFeedbackButton.SetActive(Singleton<SettingsManager>.Instance.HasSentFeedback());
		FeedbackPanel.SetActive(!Singleton<SettingsManager>.Instance.HasSentFeedback());
	}

	public static void LaunchFeedbackForm()
	{
		Application.OpenURL("https://goo.gl/forms/FEEDBACK_FORM_ID");
		Singleton<SettingsManager>.Instance.SetHasSentFeedback();
	}
}
