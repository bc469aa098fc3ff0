/*
 * Builds and runs the radial upgrade tree screen. Show activates it and rebuilds every icon from
 * the UpgradeManager catalogue: root upgrades are spread evenly around a circle, and each child is
 * fanned around its parent's direction. Hide removes leftover effects and dispatches
 * "UpgradeUIClosed", which UpgradeStation waits for. Icons call back into this class for hover
 * tooltips and upgrade effects.
 */
using UnityEngine;
using System;

public class UpgradeUI : MonoBehaviour {
	
	//---
	// Editor Properties
	//---
	// Prefabs
	public UpgradeUIIcon IconPrefab;
	public RectTransform IconLinePrefab;

	// Children
	public RectTransform IconContainer;
	public UpgradeUITooltip UpgradeTooltip;
	public RectTransform UpgradeVFX;
	public UnityEngine.UI.Text AvailableUpgradesLabel;
	public Animator AvailableBoxAnimator;

	public float UpgradeLevelRadius;
	public float RotationOffset;
	public float ChildAngle;
	
	
	//---
	// Member Methods
	//---
	private void Start() {
		// Keeps the points label current as points are spent.
		Singleton<GlobalEventManager>.Instance.AddEventListener("AvailableSkillPointsChanged", refreshSkillPointsLabel);
	}


	public void Show() {
		this.gameObject.SetActive(true);
		
		UpgradeTooltip.Hide();
		
		PopulateIcons();
		refreshSkillPointsLabel();

		AvailableBoxAnimator.Play(Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints() > 0 ? "Positive" : "Zero");
	}


	public void Hide() {
		// Remove visual effects
		DestroyAfterWait[] effects = this.transform.GetComponentsInChildren<DestroyAfterWait>();
		for (int i = 0; i < effects.Length; ++i) {
			Destroy(effects[i].gameObject);
		}

		this.gameObject.SetActive(false);
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();

		Singleton<GlobalEventManager>.Instance.Dispatch("UpgradeUIClosed");
	}


	//! Returns a value between 0 and 1, representing the percentage of the screen the UI occupies.
	public float GetScreenFractionVisible() {
		// Treats the panel as 300 units wide, so a 1200-wide UI root gives 0.25.
		return 300.0f / Singleton<UIManager>.Instance.UIRoot.rect.width;
	}


	public bool IsVisible() {
		return this.gameObject.activeSelf;
	}


	private void PopulateIcons() {
		TransformUtils.DestroyAllChildren(IconContainer);
		
		var upgradesWithNoRequirement = Singleton<UpgradeManager>.Instance.GetVisibleUpgradesWithRequirement(null);
		// The root upgrades share the full circle, so with 4 roots each step is pi/2, or 90
		// degrees. With no roots the division gives infinity, and the loop then runs zero times.
		float angleIncrement = (float)Math.PI * 2.0f / upgradesWithNoRequirement.Count;

		CreateChildIcons(null, Vector2.zero, RotationOffset * Mathf.Deg2Rad, angleIncrement, 0);
	}


	private void CreateChildIcons(UpgradeDescription root, Vector2 rootPosition, float parentAngle, float angleIncrement, int recursionLevel) {
		var children = Singleton<UpgradeManager>.Instance.GetVisibleUpgradesWithRequirement(root);

		float localAngleIncrement = angleIncrement;
		if (recursionLevel > 0) {
			localAngleIncrement = ChildAngle * Mathf.Deg2Rad;
		}
		// Children are centred on the parent's angle: three children with a 30-degree ChildAngle
		// sit at the parent's angle minus 30, at the parent's angle, and at plus 30.
		float totalAngleOffset = (children.Count - 1) * localAngleIncrement;

		for (int i = 0; i < children.Count; ++i) {
			float childAngle = parentAngle - totalAngleOffset * 0.5f + localAngleIncrement * i;

			// Z-axis (rotation)
			RectTransform iconLine = Instantiate(IconLinePrefab);
			iconLine.SetParent(IconContainer, false);
			// Lines are placed first among their siblings so they draw beneath the icons.
			iconLine.SetAsFirstSibling();
			iconLine.anchoredPosition = rootPosition;
			iconLine.localEulerAngles = new Vector3(0, 0, childAngle * Mathf.Rad2Deg);
			// The line starts at the parent's position, is turned toward the child's angle, and is
			// given a width of UpgradeLevelRadius, the same distance at which the child icon is
			// placed.
			iconLine.sizeDelta = new Vector2(UpgradeLevelRadius, iconLine.sizeDelta.y);

			// Icon
			UpgradeUIIcon icon = Instantiate(IconPrefab);
			icon.transform.SetParent(IconContainer, false);
			
			Vector2 dimensions = UpgradeLevelRadius * new Vector2(Mathf.Cos(childAngle), Mathf.Sin(childAngle));
			Vector2 childPosition = rootPosition + dimensions;
		
			icon.GetComponent<RectTransform>().anchoredPosition = childPosition;
			icon.Populate(children[i], iconLine.GetComponent<UnityEngine.UI.Image>()); 
			
			// Recurses with the child as the new root; the recursion stops where no visible
			// description requires that child.
			CreateChildIcons(children[i], childPosition, childAngle, angleIncrement, recursionLevel + 1);
		}
	}


	public void OnConfirmButtonClicked() {
		Hide();
	}
	

	public void OnCancelButtonClicked() {
		Hide();
	}


	public void OnMouseOverIcon(UpgradeUIIcon upgradeUIIcon) {
		UpgradeTooltip.Show(upgradeUIIcon);
	}
	

	public void OnMouseOutIcon() {
		UpgradeTooltip.HideWithDelay();
	}


	public void CreateUpgradedVFX(Vector2 anchoredPosition) {
		RectTransform upgradeVFX = Instantiate(UpgradeVFX);
		upgradeVFX.SetParent(this.transform, false);
		upgradeVFX.SetAsFirstSibling();
		upgradeVFX.anchoredPosition = anchoredPosition;
	}


	private void refreshSkillPointsLabel() {
		AvailableUpgradesLabel.text = Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints().ToString();
	}
}
