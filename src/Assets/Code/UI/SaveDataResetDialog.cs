/*
 * Lists the names of the save files found corrupt and shows itself, and closing hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SaveDataResetDialog : MonoBehaviour
{
	public Text SaveFileLabel;

	public void Show(List<string> loadedDataCorrupt)
	{
		for (int i = 0; i < loadedDataCorrupt.Count; i++)
		{
			// Names are joined with ", ", so a and b give "a, b".
			if (i > 0)
			{
				SaveFileLabel.text += ", ";
			}
			SaveFileLabel.text += loadedDataCorrupt[i];
		}
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnCloseButtonClicked()
	{
		Hide();
	}
}
