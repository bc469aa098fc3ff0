/*
 * Holds references to each game UI panel and hides them at start. It routes Escape and Backspace
 * to close the topmost open panel or to toggle the pause and settings menus. It enables the cursor
 * whenever any panel that needs it is open.
 */
using UnityEngine;

public class GameUIRoot : Singleton<GameUIRoot>
{
	public WinLoseDialog WinLoseDialog;
	public UpgradeUI UpgradeUI;
	public DebugMenu DebugMenu;
	public SettingsMenu SettingsMenu;
	public EscMenu EscMenu;
	public GameObject YouWinMessage;
	public EnergyUI EnergyUI;
	public CloneUI CloneUI;
	public FeedbackOverlay FeedbackOverlay;
	public TutorialOverlay TutorialOverlay;
	public TutorialOverlay TutorialOverlayBow;
	public TutorialOverlay TutorialOverlayJetpack;
	public EndlessResultScreen EndlessResultScreen;
	public ErrorWindow ErrorWindow;
	public DifficultyShiftUI DifficultyShiftUI;
	public SaveDataResetDialog SaveDataResetDialog;
	public GhostWinUI GhostWinUI;
	public TitleScreenUI TitleScreenUI;

	bool _isEscMenuDisabled;
	bool _isCursorEnabledLockedOn;

	// Use this for initialization
	void Start () 
	{
		WinLoseDialog.Hide();
		UpgradeUI.Hide();
		DebugMenu.gameObject.SetActive(false);
		SettingsMenu.Hide();
		// EscMenu.Hide also resumes time through TimeManager.
		EscMenu.Hide();
		YouWinMessage.SetActive(false);
		GhostWinUI.Hide();
		TutorialOverlay.Hide();
		TutorialOverlayBow.Hide();
		TutorialOverlayJetpack.Hide();
		EndlessResultScreen.Hide();
		ErrorWindow.Hide();
		DifficultyShiftUI.Hide();

		RefreshCursorEnabled();
	}

	void Update()
	{
		// After a crash, keyboard shortcuts are ignored.
		if (Singleton<ErrorManager>.Instance.HasCrashed())
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace))
		{
			if (!TitleScreenUI.gameObject.activeSelf)
			{
				// Outside the title screen, the first open panel in this order is closed: endless
				// results, upgrades, settings, pause menu. If none is open, the pause menu opens
				// unless it is disabled.
				if (EndlessResultScreen.gameObject.activeSelf)
				{
					EndlessResultScreen.OnMainMenuClicked();
				}
				else if (UpgradeUI.gameObject.activeSelf)
				{
					UpgradeUI.Hide();
				}
				else if (SettingsMenu.gameObject.activeSelf)
				{
					SettingsMenu.Hide();
				}
				else if (EscMenu.gameObject.activeSelf)
				{
					EscMenu.Hide();
				}
				else
				{
					if (!_isEscMenuDisabled)
					{
						EscMenu.Show();
					}
				}
				RefreshCursorEnabled();
			}
			else
			{
				// On the title screen the key only toggles settings.
				if (SettingsMenu.gameObject.activeSelf)
				{
					SettingsMenu.Hide();
				}
				else
				{
					SettingsMenu.Show();
				}
			}
		}
	}

	public void SetEscMenuDisabled(bool value)
	{
		_isEscMenuDisabled = value;
	}

	public void RefreshCursorEnabled()
	{
		// The cursor is enabled if the lock flag is set or any listed panel is active. The ghost
		// win UI counts only through its continue panel.
		Singleton<InputManager>.Instance.SetCursorEnabled
		(
			_isCursorEnabledLockedOn ||
			EscMenu.gameObject.activeSelf ||
			SettingsMenu.gameObject.activeSelf ||
			DebugMenu.gameObject.activeSelf ||
			WinLoseDialog.gameObject.activeSelf ||
			UpgradeUI.gameObject.activeSelf ||
			GhostWinUI.ContinuePanel.activeInHierarchy ||
			TitleScreenUI.gameObject.activeSelf ||
			TutorialOverlay.gameObject.activeSelf ||
			TutorialOverlayJetpack.gameObject.activeSelf ||
			TutorialOverlayBow.gameObject.activeSelf ||
			EndlessResultScreen.gameObject.activeSelf ||
			ErrorWindow.gameObject.activeSelf
		);
	}

	public void ShowYouWinMessage()
	{
		YouWinMessage.SetActive(true);
	}

	/// <summary>
	/// While this is set, the cursor stays enabled whatever the panels show.
	/// </summary>
	public void SetCursorEnabledLockedOn(bool value)
	{
		_isCursorEnabledLockedOn = value;
		RefreshCursorEnabled();
	}
}
