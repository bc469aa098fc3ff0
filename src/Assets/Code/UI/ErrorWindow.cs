/*
 * Shows an error text together with a context line, and quits the application from its exit
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorWindow : MonoBehaviour
{
	public Text stackTraceLabel;
	public Text contextInfoLabel;

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show(string errorMessage)
	{
		gameObject.SetActive(true);
		stackTraceLabel.text = errorMessage;

		// The context line starts empty on each Show, and each part is added only if its manager
		// exists. All three together give "version | level | lift target".
		contextInfoLabel.text = string.Empty;
		if (Singleton<VersionNumberManager>.Instance != null)
		{
			contextInfoLabel.text += Singleton<VersionNumberManager>.Instance.GetVersionString() + " | ";
		}
		if (Singleton<LevelManager>.Instance != null)
		{
			contextInfoLabel.text += Singleton<LevelManager>.Instance.GetLastSpawnedLevelID() + " | ";
		}
		if (Singleton<ArenaLiftManager>.Instance != null)
		{
			contextInfoLabel.text += Singleton<ArenaLiftManager>.Instance.GetLiftTarget().ToString();
		}
	}

	public void OnExitClicked()
	{
		Application.Quit();
	}
}
