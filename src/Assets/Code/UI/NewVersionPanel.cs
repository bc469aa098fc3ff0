/*
 * Asks the version manager for the remote version and shows itself only when a newer major or
 * minor version exists. It then fills in both version labels and the matching body text.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewVersionPanel : MonoBehaviour
{
	public Text LocalVersionLabel;
	public Text RemoteVersionLabel;
	public Text NewVersionBody;
	public string MajorVersionText;
	public string MinorVersionText;

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ShowIfNewerVersion()
	{
		// The listener is registered before the load starts, so a result reported at once is still
		// heard.
		Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("RemoteVersionLoaded", onRemoteVersionLoaded);
		Singleton<VersionNumberManager>.Instance.LoadRemoteVersion();
	}
		
	void onRemoteVersionLoaded()
	{
		if (Singleton<VersionNumberManager>.Instance.HasNewerMajorVersion() || Singleton<VersionNumberManager>.Instance.HasNewerMinorVersion())
		{
			gameObject.SetActive(true);
			LocalVersionLabel.text = Singleton<VersionNumberManager>.Instance.GetVersionString();
			RemoteVersionLabel.text = Singleton<VersionNumberManager>.Instance.GetRemoteVersion();

			if (Singleton<VersionNumberManager>.Instance.HasNewerMajorVersion())
			{
				// A major update takes priority over a minor one. "|||" in the text becomes a line
				// break, so "A|||B" shows on two lines.
				NewVersionBody.text = MajorVersionText.Replace("|||", System.Environment.NewLine);
			}
			else
			{
				NewVersionBody.text = MinorVersionText.Replace("|||", System.Environment.NewLine);
			}
		}
	}

	public void OnDownloadButtonClicked()
	{
		Application.OpenURL("https://examplestudio.itch.io/clonedroneinthedangerzone");
	}

	public void OnBlogVersionClicked()
	{
		Application.OpenURL("http://clonedroneinthedangerzone.example/blog/");
	}
}
