/*
 * Credits panel that shows and hides itself. Its buttons open external pages, and exit just hides
 * it.
 */
using UnityEngine;

public class CreditsUI : MonoBehaviour
{
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void OnFacebookButtonClicked()
	{
		Application.OpenURL("http://www.facebook.com/examplestudio");
	}

	public void OnTwitterButtonClicked()
	{
		Application.OpenURL("http://www.twitter.com/examplestudio");
	}

	public void OnWebsiteButtonClicked()
	{
		Application.OpenURL("http://www.studio.example");
	}

	public void OnExitButtonClicked()
	{
		Hide();
	}
}
