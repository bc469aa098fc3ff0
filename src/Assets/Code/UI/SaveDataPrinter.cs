/*
 * Pressing S writes the persistent save data folder path into this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveDataPrinter : MonoBehaviour
{
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.S))
		{
			GetComponent<Text>().text = "Save data folder: " + Application.persistentDataPath;
		}
	}
}
