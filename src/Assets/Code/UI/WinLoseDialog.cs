/*
 * Shows the win or loss result with its own colours and text. Only a loss shows the restart
 * button, which hides the dialog and resets the game with a new human.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinLoseDialog : MonoBehaviour 
{
	public Color WinTextColor;
	public Color WinBGColor;
	public Color LoseTextColor;
	public Color LoseBGColor;
	public Text TitleLabel;
	public Image BG;
	public Button Button;

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ShowWin()
	{
		gameObject.SetActive(true);
		TitleLabel.text = "YOU WIN! :D";
		TitleLabel.color = WinTextColor;
		BG.color = WinBGColor;
		Button.gameObject.SetActive(false);
	}

	public void ShowLoss()
	{
		gameObject.SetActive(true);
		TitleLabel.text = "YOU LOSE!";
		TitleLabel.color = LoseTextColor;
		BG.color = LoseBGColor;
		Button.gameObject.SetActive(true);
	}

	public void OnRestartButtonClicked()
	{
		Hide();
		Singleton<GameFlowManager>.Instance.ResetGameAndSpawnHuman();
	}
}
