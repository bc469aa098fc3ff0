/*
 * Positions and fills a single tooltip beside the hovered icon. Leaving an icon only schedules the
 * hide, and a later Show cancels it by resetting _timeToHide, so moving between icons does not
 * make the tooltip flicker off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUITooltip : MonoBehaviour {

	//---
	// Editor Properties
	//---
	public Text TitleLabel;
	public Text DescriptionLabel;

	public Vector2 AnchoredOffset;

	public float DelayBeforeHide;

	public GameObject UpgradeInstruction;


	//---
	// Member Properties
	//---
	private RectTransform _rectTransform;

	/// <summary>
	/// A negative value means no hide is pending; Update compares this value with the clock.
	/// </summary>
	private float _timeToHide = -1.0f;


	//---
	// Member Methods
	//---
	private void Awake() {
		_rectTransform = GetComponent<RectTransform>();
	}


	public void Show(UpgradeUIIcon upgradeUIIcon) {
		Show(upgradeUIIcon.GetComponent<RectTransform>(), upgradeUIIcon.GetDescription().UpgradeName, upgradeUIIcon.GetDescription().Description, Singleton<UpgradeManager>.Instance.CanUnlock(upgradeUIIcon.GetDescription()));
	}


	public void Show(RectTransform iconTransform, string title, string description, bool canUpgrade) {
		gameObject.SetActive(true);
		_timeToHide = -1.0f;

		_rectTransform.anchoredPosition = iconTransform.anchoredPosition + AnchoredOffset;
		TitleLabel.text = title;
		DescriptionLabel.text = description;

		// The upgrade hint shows only when the description can be bought now.
		UpgradeInstruction.SetActive(canUpgrade);
	}


	public void Hide() {
		gameObject.SetActive(false);
	}


	public void HideWithDelay() {
		_timeToHide = Time.time + DelayBeforeHide;
	}


	private void Update() {
		if (_timeToHide > 0.0f && Time.time > _timeToHide) {
			Hide();
			_timeToHide = -1.0f;
		}
	}
}
