/*
 * Shows one node of the upgrade tree. Populate binds a description and the line leading to it, and
 * refreshDisplay picks the frame, background, overlay and line colour using the UpgradeManager
 * rules. Every icon redraws on each "UpgradeCompleted" event, since one purchase can make other
 * upgrades available or spend the last point. A click attempts the purchase and, on success,
 * spawns the effect and refreshes the tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UpgradeUIIcon : MonoBehaviour {

	//---
	// Editor Properties
	//---
	public Image IconImage;

	public Image FrameImage;
	public Image BGImage;

	// Child
	public Image SelectableFrame;
	public Text LimitedAmountText;

	public GameObject DisabledOverlay;

	// Frame
	public Sprite FrameUnlockedSprite;
	public Sprite FrameLockedSprite;
	public Sprite BGUnlockedSprite;
	public Sprite BGLockedSprite;

	// Line
	public Color LineUnlockedColor;
	public Color LineDisabledColor;
	public Color LineUnlockableColor;


	//---
	// Member Properties
	//---
	private UpgradeDescription _upgradeDescription;
	private Image _line;


	//---
	// Member Methods
	//---
	public UpgradeDescription GetDescription() {
		return _upgradeDescription;
	}


	private void Awake() {
		// The listener is added in Awake, before Populate runs; refreshDisplay needs Populate to
		// have run first.
		Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription>("UpgradeCompleted", onUpgradeCompleted);
	}


	private void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener<UpgradeDescription>("UpgradeCompleted", onUpgradeCompleted);
	}


	private void onUpgradeCompleted(UpgradeDescription upgradeCompleted) {
		refreshDisplay();
	}


	public void Populate(UpgradeDescription upgradeDescription, Image line) {
		_upgradeDescription = upgradeDescription;
		_line = line;
		refreshDisplay();
	}


	private void refreshDisplay() {
		IconImage.sprite = _upgradeDescription.Icon;

		// Only capped descriptions show a counter such as 2/3, which is the player's stored level
		// over MaxRepetitions.
		if (_upgradeDescription.MaxRepetitions > 0) {
			LimitedAmountText.gameObject.SetActive(true);
			LimitedAmountText.text = Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel(_upgradeDescription.UpgradeType) + "/" + _upgradeDescription.MaxRepetitions;
		}
		else {
			LimitedAmountText.gameObject.SetActive(false);
		}
		
		bool upgradeIsAvailable = Singleton<UpgradeManager>.Instance.CanUnlock(_upgradeDescription);
		// There are three states: an upgrade that is owned and cannot be bought again shows as
		// unlocked; otherwise it shows locked art with either a disabled overlay or, when it can
		// be bought, a selectable frame.
		if (Singleton<UpgradeManager>.Instance.IsUnlocked(_upgradeDescription) && !upgradeIsAvailable) {
			FrameImage.sprite = FrameUnlockedSprite;
			BGImage.sprite = BGUnlockedSprite;
			DisabledOverlay.SetActive(false);
			SelectableFrame.gameObject.SetActive(false);
			_line.color = LineUnlockedColor;
		}
		else {
			FrameImage.sprite = FrameLockedSprite;
			BGImage.sprite = BGLockedSprite;
			if (!upgradeIsAvailable) {
				DisabledOverlay.SetActive(true);
				SelectableFrame.gameObject.SetActive(false);
				_line.color = LineDisabledColor;
			}
			else {
				DisabledOverlay.SetActive(false);
				SelectableFrame.gameObject.SetActive(true);
				_line.color = LineUnlockableColor;
			}
		}
	}
	
	
	public void OnButtonClicked() {
		bool upgradeSucceeded = Singleton<UpgradeManager>.Instance.TryUpgradeAbility(_upgradeDescription);
		if (upgradeSucceeded) {
			Singleton<GameUIRoot>.Instance.UpgradeUI.CreateUpgradedVFX(GetComponent<RectTransform>().anchoredPosition);
			// Entering again refreshes the tooltip, whose upgrade hint then reflects CanUnlock
			// after the purchase.
			OnPointerEnter();
		}
	}


	public void OnPointerEnter() {
		Singleton<GameUIRoot>.Instance.UpgradeUI.OnMouseOverIcon(this);

		// Hovering grows the icon by 10 percent, and OnPointerExit restores its size.
		transform.localScale = 1.1f * Vector3.one;
	}


	public void OnPointerExit() {
		Singleton<GameUIRoot>.Instance.UpgradeUI.OnMouseOutIcon();
		transform.localScale = Vector3.one;
	}



}
