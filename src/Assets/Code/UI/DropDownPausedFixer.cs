/*
 * Looks for a child named "Dropdown List" and destroys it as soon as its CanvasGroup alpha is
 * exactly zero, then looks for the next one.
 */
using UnityEngine;

public class DropDownPausedFixer : MonoBehaviour
{
	CanvasGroup _dropdownListGroup;

	void Update()
	{
		if (_dropdownListGroup == null)
		{
			Transform dropdownListTransform = transform.Find("Dropdown List");
			if (dropdownListTransform != null)
			{
				_dropdownListGroup = dropdownListTransform.GetComponent<CanvasGroup>();
			}
		}
		else
		{
			if (_dropdownListGroup.alpha == 0.0f)
			{
				Destroy(_dropdownListGroup.gameObject);
				_dropdownListGroup = null;
			}
		}
	}
}
