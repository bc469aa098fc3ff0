// The scene's UI: "GameUIRoot" with every panel GameUIRoot names, the HUD pieces, UIManager, and the UI prefabs.
// Panels that GameUIRoot.Start hides start active; panels whose scripts read game data start inactive.
using UnityEngine;
using UnityEngine.UI;

namespace CloneDroneHost
{
    public static partial class GameplayScene
    {
        /// <summary>
        /// Creates the GameUIRoot object under sceneRoot, then builds each panel and stores it in
        /// the matching GameUIRoot field. It then adds the HUD and a UIManager that points back at
        /// the same rect, and returns the GameUIRoot. Templates that the scripts copy at run time
        /// are built under prefabs.Root, not under the UI root, so they are not part of the panel
        /// hierarchy.
        /// </summary>
        static GameUIRoot BuildUI(Transform sceneRoot, Prefabs prefabs)
        {
            RectTransform rootRect = Kit.Panel("GameUIRoot", sceneRoot);
            // The root gets an explicit 1920 by 1080 size. Every panel, the HUD and the UIManager
            // are children of it, so their anchored positions and sizes are measured inside this
            // area.
            rootRect.sizeDelta = new Vector2(1920f, 1080f);
            Transform root = rootRect;
            // The GameUIRoot component sits on the root rect's own GameObject. Every panel built
            // below is therefore a child of the object that holds the references to it.
            GameUIRoot ui = rootRect.gameObject.AddComponent<GameUIRoot>();

            ui.TitleScreenUI = buildTitleScreen(root);
            ui.WinLoseDialog = buildWinLoseDialog(root);
            ui.UpgradeUI = buildUpgradeUI(root, prefabs);
            ui.DebugMenu = buildDebugMenu(root);
            ui.SettingsMenu = buildSettingsMenu(root);
            ui.EscMenu = buildEscMenu(root);
            // YouWinMessage has no panel and no script of its own. GameUIRoot only gets the
            // label's GameObject, so showing the message means activating that object.
            ui.YouWinMessage = Kit.Label("YouWinMessage", root, "YOU WIN!").gameObject;
            ui.EnergyUI = buildEnergyUI(root, prefabs);
            ui.CloneUI = buildCloneUI(root, prefabs);
            ui.FeedbackOverlay = buildFeedbackOverlay(root);
            // The three tutorial overlays share one builder and differ only in object name and
            // text. The keys named in the text are fixed captions; nothing here reads them from
            // the input setup.
            ui.TutorialOverlay = buildTutorial(root, "TutorialOverlay", "Move: W A S D   Jump: Space   Swing your sword: Left mouse button. Move the mouse while swinging to aim the strike.");
            ui.TutorialOverlayBow = buildTutorial(root, "TutorialOverlayBow", "Bow: press 2 to equip it, hold Left mouse button to draw, release to fire. Press 1 for the sword. Arrows cost energy.");
            ui.TutorialOverlayJetpack = buildTutorial(root, "TutorialOverlayJetpack", "Jetpack: hold Left Shift to fly. Flying uses energy.");
            ui.EndlessResultScreen = buildEndlessResultScreen(root, prefabs);
            ui.ErrorWindow = buildErrorWindow(root);
            ui.DifficultyShiftUI = buildDifficultyShift(root);
            ui.SaveDataResetDialog = buildSaveDataResetDialog(root);
            ui.GhostWinUI = buildGhostWinUI(root);

            // buildHud returns nothing because none of the HUD pieces is assigned to a GameUIRoot
            // field.
            buildHud(root);

            // UIManager goes on its own child object under the root rather than on the root
            // itself, and reaches the root through UIRoot.
            UIManager uiManager = Kit.Add<UIManager>("UIManager", root);
            uiManager.UIRoot = rootRect;
            return ui;
        }

        /// <summary>
        /// Wraps Kit.Panel and sets the active state straight away. Callers add their script after
        /// this returns, so for a panel built with active false, Unity holds back that script's
        /// Awake and Start until something activates the panel. The default true suits panels that
        /// may initialise at once.
        /// </summary>
        static RectTransform uiPanel(string name, Transform parent, bool active = true)
        {
            RectTransform panel = Kit.Panel(name, parent);
            panel.gameObject.SetActive(active);
            return panel;
        }

        static Button uiButton(string name, Transform parent, string caption)
        {
            Button button = Kit.Control<Button>(name, parent);
            // The Image goes on the button's own object and becomes its targetGraphic, so the
            // Button's color transitions tint that image. The caption is a child label named
            // Label, and no onClick listener is added here.
            button.targetGraphic = button.gameObject.AddComponent<Image>();
            Kit.Label("Label", button.transform, caption);
            return button;
        }

        /// <summary>
        /// Opaque color shorthand with alpha fixed at 1, so rgb(1, 0.3, 0.3) gives (1, 0.3, 0.3,
        /// 1). The semi-transparent colors call new Color directly instead.
        /// </summary>
        static Color rgb(float r, float g, float b)
        {
            return new Color(r, g, b, 1f);
        }

        /// <summary>
        /// Builds the title panel: the logo with its shake settings, five main buttons in a Buttons
        /// child, the version label, and two sub-panels for credits and a new version.
        /// TitleScreenUI gets references only to the version label and the two sub-panels.
        /// </summary>
        static TitleScreenUI buildTitleScreen(Transform root)
        {
            RectTransform panel = uiPanel("TitleScreenUI", root);
            panel.gameObject.AddComponent<Animator>();
            TitleScreenUI title = panel.gameObject.AddComponent<TitleScreenUI>();

            TitleScreenLogoAnimator logo = Kit.Control<TitleScreenLogoAnimator>("Logo", panel);
            logo.InnerLogo = Kit.Label("InnerLogo", logo.transform, "CLONE DRONE IN THE DANGER ZONE").gameObject;
            logo.VibrateAmount = 10f;
            logo.VibrateDuration = 0.5f;

            // The five menu buttons are only named and captioned here, and no listeners are
            // attached to them.
            RectTransform buttons = uiPanel("Buttons", panel);
            uiButton("PlayStoryButton", buttons, "Play Story");
            uiButton("EndlessButton", buttons, "Endless");
            uiButton("OptionsButton", buttons, "Options");
            uiButton("CreditsButton", buttons, "Credits");
            uiButton("ExitButton", buttons, "Exit");

            title.VersionLabel = Kit.Label("VersionLabel", panel, "Version:");

            // The credits and new-version panels are children of the title panel and start
            // inactive. Hiding TitleScreenUI also hides them, and each must be activated on its
            // own to appear.
            RectTransform credits = uiPanel("CreditsUI", panel, false);
            title.CreditsUI = credits.gameObject.AddComponent<CreditsUI>();
            Kit.Label("Title", credits, "Credits");
            Kit.Label("Body", credits, "A game by Example Studio");
            uiButton("FacebookButton", credits, "Facebook");
            uiButton("TwitterButton", credits, "Twitter");
            uiButton("WebsiteButton", credits, "Website");
            uiButton("ExitButton", credits, "Back");

            RectTransform newVersion = uiPanel("NewVersionPanel", panel, false);
            NewVersionPanel versionPanel = newVersion.gameObject.AddComponent<NewVersionPanel>();
            title.NewVersionPanel = versionPanel;
            Kit.Label("Title", newVersion, "New version available!");
            Kit.Label("LocalVersionCaption", newVersion, "Your version:");
            // The local and remote version labels and the body label are created with no text;
            // only their captions get fixed text here.
            versionPanel.LocalVersionLabel = Kit.Label("LocalVersionLabel", newVersion);
            Kit.Label("RemoteVersionCaption", newVersion, "Latest version:");
            versionPanel.RemoteVersionLabel = Kit.Label("RemoteVersionLabel", newVersion);
            versionPanel.NewVersionBody = Kit.Label("NewVersionBody", newVersion);
            // Both texts use the same '|||' separator between a headline sentence and a body
            // sentence.
            versionPanel.MajorVersionText = "A major update is out!|||Download the new version to get the new content.";
            versionPanel.MinorVersionText = "A small update is out.|||Download it for the latest fixes.";
            uiButton("DownloadButton", newVersion, "Download");
            uiButton("BlogButton", newVersion, "What's new?");
            return title;
        }

        static WinLoseDialog buildWinLoseDialog(Transform root)
        {
            RectTransform panel = uiPanel("WinLoseDialog", root);
            WinLoseDialog dialog = panel.gameObject.AddComponent<WinLoseDialog>();
            // Win and lose each get a text color and a background color with alpha 0.8. The dialog
            // has one BG image and one TitleLabel for both outcomes, so these pairs are the only
            // visual difference set here.
            dialog.WinTextColor = rgb(0.4f, 1f, 0.4f);
            dialog.WinBGColor = new Color(0f, 0.3f, 0f, 0.8f);
            dialog.LoseTextColor = rgb(1f, 0.3f, 0.3f);
            dialog.LoseBGColor = new Color(0.3f, 0f, 0f, 0.8f);
            dialog.BG = Kit.Picture("BG", panel);
            dialog.TitleLabel = Kit.Label("TitleLabel", panel);
            // The one button is captioned Try again no matter the outcome, because no second
            // caption is set in this builder.
            dialog.Button = uiButton("RestartButton", panel, "Try again");
            return dialog;
        }

        /// <summary>
        /// Builds the upgrade screen. The icon, connecting-line and VFX templates go under
        /// prefabs.Root. The title, icon container, available-upgrades box, tooltip and Done button
        /// are live children of the panel.
        /// </summary>
        static UpgradeUI buildUpgradeUI(Transform root, Prefabs prefabs)
        {
            RectTransform panel = uiPanel("UpgradeUI", root);
            UpgradeUI upgrades = panel.gameObject.AddComponent<UpgradeUI>();
            upgrades.IconPrefab = buildUpgradeIconPrefab(prefabs.Root);

            RectTransform line = Kit.Picture("UpgradeIconLine", prefabs.Root).rectTransform;
            line.sizeDelta = new Vector2(100f, 4f);
            // With the pivot at the left middle, the 100 by 4 line rotates and stretches about its
            // left end instead of its centre.
            line.pivot = new Vector2(0f, 0.5f);
            upgrades.IconLinePrefab = line;

            RectTransform vfx = Kit.Picture("UpgradeVFX", prefabs.Root).rectTransform;
            vfx.sizeDelta = new Vector2(120f, 120f);
            vfx.gameObject.AddComponent<Animator>();
            // DestroyAfterWait is set with WaitTime 1 on the template itself, so every copy made
            // from it carries the same setting.
            vfx.gameObject.AddComponent<DestroyAfterWait>().WaitTime = 1f;
            upgrades.UpgradeVFX = vfx;

            Kit.Label("Title", panel, "Upgrades");
            // IconContainer comes straight from uiPanel, so it is active and a child of the
            // upgrade panel.
            upgrades.IconContainer = uiPanel("IconContainer", panel);

            RectTransform box = uiPanel("AvailableBox", panel);
            // The Animator sits on the AvailableBox object, and UpgradeUI holds it as
            // AvailableBoxAnimator, not as a component on its own object.
            upgrades.AvailableBoxAnimator = box.gameObject.AddComponent<Animator>();
            Kit.Label("Caption", box, "Available upgrades:");
            upgrades.AvailableUpgradesLabel = Kit.Label("AvailableUpgradesLabel", box, "0");

            RectTransform tooltipRect = uiPanel("UpgradeTooltip", panel);
            UpgradeUITooltip tooltip = tooltipRect.gameObject.AddComponent<UpgradeUITooltip>();
            tooltip.TitleLabel = Kit.Label("TitleLabel", tooltipRect);
            tooltip.DescriptionLabel = Kit.Label("DescriptionLabel", tooltipRect);
            // UpgradeInstruction is stored as a GameObject rather than a Text, so the whole label
            // is switched on or off instead of its text being changed.
            tooltip.UpgradeInstruction = Kit.Label("UpgradeInstruction", tooltipRect, "Click to upgrade").gameObject;
            tooltip.AnchoredOffset = new Vector2(0f, 90f);
            tooltip.DelayBeforeHide = 0.2f;
            upgrades.UpgradeTooltip = tooltip;

            // The Done button's object is named ConfirmButton, and UpgradeUI gets no field for it
            // here.
            uiButton("ConfirmButton", panel, "Done");
            upgrades.UpgradeLevelRadius = 110f;
            upgrades.RotationOffset = 90f;
            upgrades.ChildAngle = 30f;
            return upgrades;
        }

        /// <summary>
        /// Builds the upgrade icon template: BG, Icon and Frame images plus a selectable frame, an
        /// amount label and a disabled overlay. The Frame image is the Button's targetGraphic, so
        /// the button's tint shows on the frame and not on the icon.
        /// </summary>
        static UpgradeUIIcon buildUpgradeIconPrefab(Transform prefabRoot)
        {
            RectTransform iconRect = Kit.Panel("UpgradeUIIcon", prefabRoot);
            iconRect.sizeDelta = new Vector2(64f, 64f);
            UpgradeUIIcon icon = iconRect.gameObject.AddComponent<UpgradeUIIcon>();
            Button button = iconRect.gameObject.AddComponent<Button>();
            icon.BGImage = Kit.Picture("BG", iconRect);
            icon.IconImage = Kit.Picture("Icon", iconRect);
            icon.FrameImage = Kit.Picture("Frame", iconRect);
            button.targetGraphic = icon.FrameImage;
            icon.SelectableFrame = Kit.Picture("SelectableFrame", iconRect);
            icon.LimitedAmountText = Kit.Label("LimitedAmountText", iconRect);
            // DisabledOverlay is kept as a GameObject, so it is toggled on and off as a whole.
            icon.DisabledOverlay = Kit.Picture("DisabledOverlay", iconRect).gameObject;
            icon.FrameUnlockedSprite = Kit.BlankSprite("FrameUnlocked");
            icon.FrameLockedSprite = Kit.BlankSprite("FrameLocked");
            icon.BGUnlockedSprite = Kit.BlankSprite("BGUnlocked");
            icon.BGLockedSprite = Kit.BlankSprite("BGLocked");
            // The three line colors are an orange-yellow for unlocked, dark grey for disabled and
            // white for unlockable, all fully opaque through rgb.
            icon.LineUnlockedColor = rgb(1f, 0.8f, 0.2f);
            icon.LineDisabledColor = rgb(0.3f, 0.3f, 0.3f);
            icon.LineUnlockableColor = rgb(1f, 1f, 1f);
            return icon;
        }

        /// <summary>
        /// The debug buttons, like the other menus' buttons, are only named and captioned, with no
        /// listeners added here.
        /// </summary>
        static DebugMenu buildDebugMenu(Transform root)
        {
            RectTransform panel = uiPanel("DebugMenu", root);
            DebugMenu menu = panel.gameObject.AddComponent<DebugMenu>();
            Kit.Label("Title", panel, "Debug");
            uiButton("KillAllEnemiesButton", panel, "Kill all enemies");
            uiButton("DisableAllEnemiesButton", panel, "Disable all enemies");
            uiButton("IncreaseSkillPointsButton", panel, "+1 skill point");
            uiButton("ResetDataButton", panel, "Reset data");
            uiButton("ThrowErrorButton", panel, "Throw error");
            return menu;
        }

        /// <summary>
        /// Builds the settings screen. Each setting is a caption label followed by its control,
        /// made by the three helpers below and stored in the matching SettingsMenu field. The two
        /// buttons at the end are not stored.
        /// </summary>
        static SettingsMenu buildSettingsMenu(Transform root)
        {
            RectTransform panel = uiPanel("SettingsMenu", root);
            SettingsMenu settings = panel.gameObject.AddComponent<SettingsMenu>();
            Kit.Label("Title", panel, "Settings");
            settings.InvertMouseToggle = settingToggle(panel, "InvertMouseToggle", "Invert mouse");
            settings.MouseSensitivitySlider = settingSlider(panel, "MouseSensitivitySlider", "Mouse sensitivity");
            settings.ScreenResolutionDropDown = settingDropdown(panel, "ScreenResolutionDropDown", "Screen resolution");
            settings.QualityDropDown = settingDropdown(panel, "QualityDropDown", "Quality");
            settings.SoundVolume = settingSlider(panel, "SoundVolume", "Sound volume");
            settings.MusicVolume = settingSlider(panel, "MusicVolume", "Music volume");
            settings.CommentatorsVolume = settingSlider(panel, "CommentatorsVolume", "Commentators volume");
            settings.SubtitlesToggle = settingToggle(panel, "SubtitlesToggle", "Subtitles");
            settings.MinWaitBetweenSoundTests = 0.3f;
            uiButton("ResetGameDataButton", panel, "Reset game data");
            uiButton("ReturnToGameButton", panel, "Back");
            return settings;
        }

        /// <summary>
        /// The caption and the control are siblings under panel, and the caption's name is the
        /// control's name plus Caption, for example InvertMouseToggleCaption. The Checkmark image
        /// is a child of the toggle and serves as its targetGraphic.
        /// </summary>
        static Toggle settingToggle(Transform panel, string name, string caption)
        {
            Kit.Label(name + "Caption", panel, caption);
            Toggle toggle = Kit.Control<Toggle>(name, panel);
            toggle.targetGraphic = Kit.Picture("Checkmark", toggle.transform);
            return toggle;
        }

        /// <summary>
        /// Same pattern as settingToggle, for example MusicVolume and MusicVolumeCaption. A child
        /// Handle image is the slider's targetGraphic.
        /// </summary>
        static Slider settingSlider(Transform panel, string name, string caption)
        {
            Kit.Label(name + "Caption", panel, caption);
            Slider slider = Kit.Control<Slider>(name, panel);
            slider.targetGraphic = Kit.Picture("Handle", slider.transform);
            return slider;
        }

        /// <summary>
        /// The dropdown's captionText is a child label named Label. Every dropdown built here gets
        /// DropDownPausedFixer, so screen resolution and quality both have it.
        /// </summary>
        static Dropdown settingDropdown(Transform panel, string name, string caption)
        {
            Kit.Label(name + "Caption", panel, caption);
            Dropdown dropdown = Kit.Control<Dropdown>(name, panel);
            dropdown.captionText = Kit.Label("Label", dropdown.transform);
            dropdown.gameObject.AddComponent<DropDownPausedFixer>();
            return dropdown;
        }

        static EscMenu buildEscMenu(Transform root)
        {
            RectTransform panel = uiPanel("EscMenu", root);
            EscMenu menu = panel.gameObject.AddComponent<EscMenu>();
            Kit.Label("Title", panel, "Paused");
            uiButton("ReturnToGameButton", panel, "Return to game");
            uiButton("SettingsButton", panel, "Settings");
            uiButton("MainMenuButton", panel, "Main menu");
            uiButton("ExitGameButton", panel, "Exit game");
            return menu;
        }

        static EnergyUI buildEnergyUI(Transform root, Prefabs prefabs)
        {
            // Inactive until the game shows it; UpgradeAvailableText lives inside so that it starts with the game.
            RectTransform panel = uiPanel("EnergyUI", root, false);
            // At WidthPerEnergy 20, the bar's starting width of 60 matches three energy units (60
            // / 20 = 3). The bar is 24 high, the same height as the divider template.
            panel.sizeDelta = new Vector2(60f, 24f);
            EnergyUI energy = panel.gameObject.AddComponent<EnergyUI>();
            panel.gameObject.AddComponent<ITweenMover>();
            Kit.Picture("Background", panel);
            energy.FillImage = Kit.Picture("Fill", panel);
            // Image.Type.Filled lets the fill be cut through fillAmount instead of by resizing the
            // rect.
            energy.FillImage.type = Image.Type.Filled;
            energy.GlowFill = Kit.Picture("GlowFill", panel).rectTransform;
            energy.GlowFill.anchoredPosition = new Vector2(-4f, 0f);
            // The glow has zero width and is 32 high, 8 taller than the 24-high bar. It starts 4
            // units left of its anchor.
            energy.GlowFill.sizeDelta = new Vector2(0f, 32f);
            energy.DividerContainer = uiPanel("DividerContainer", panel);

            // The divider and consume-glow templates live under prefabs.Root, and EnergyUI places
            // their copies. The 2 by 24 divider is as tall as the bar.
            RectTransform divider = Kit.Picture("EnergyDivider", prefabs.Root).rectTransform;
            divider.sizeDelta = new Vector2(2f, 24f);
            energy.DividerPrefab = divider;

            RectTransform glow = Kit.Panel("EnergyConsumeGlow", prefabs.Root);
            glow.sizeDelta = new Vector2(20f, 24f);
            glow.gameObject.AddComponent<Animator>();
            glow.gameObject.AddComponent<DestroyPooledAfterWait>();
            Kit.Picture("Glow", glow);
            // Unlike the upgrade VFX, the glow template carries DestroyPooledAfterWait and is
            // handed over inside a PooledPrefab, with Prefab set to the template's rect.
            energy.ConsumeGlowHolderPrefab = new PooledPrefab();
            energy.ConsumeGlowHolderPrefab.Prefab = glow;

            energy.WidthPerEnergy = 20f;
            energy.InsufficientEnergyText = Kit.Label("InsufficientEnergyText", panel, "Not Enough Energy!");
            energy.ActiveScale = 1.5f;
            energy.InactiveScale = 1f;
            energy.ScaleUpHash = Kit.Hash(0.2f);
            energy.ScaleDownHash = Kit.Hash(0.2f);
            energy.InsufficientLabelDuration = 1.5f;

            UpgradeAvailableText upgradeText = Kit.Control<UpgradeAvailableText>("UpgradeAvailableText", panel);
            upgradeText.Label = Kit.Label("Label", upgradeText.transform, "Upgrades: 0");
            return energy;
        }

        static CloneUI buildCloneUI(Transform root, Prefabs prefabs)
        {
            // Inactive at the title: its OnPostStart reads the game data, which only exists once a game starts.
            CloneUI clones = uiPanel("CloneUI", root, false).gameObject.AddComponent<CloneUI>();
            // The clone icon template is a 32 by 32 image under prefabs.Root. IconPrefab holds the
            // CloneUIIcon component, not the GameObject.
            Image icon = Kit.Picture("CloneUIIcon", prefabs.Root);
            icon.rectTransform.sizeDelta = new Vector2(32f, 32f);
            clones.IconPrefab = icon.gameObject.AddComponent<CloneUIIcon>();
            return clones;
        }

        static FeedbackOverlay buildFeedbackOverlay(Transform root)
        {
            // The overlay starts inactive. Its small button and the FeedbackPanel are both
            // children built active, so activating the overlay shows both unless FeedbackOverlay
            // hides one.
            RectTransform panel = uiPanel("FeedbackOverlay", root, false);
            FeedbackOverlay feedback = panel.gameObject.AddComponent<FeedbackOverlay>();
            feedback.SmallFeedbackButton = uiButton("SmallFeedbackButton", panel, "Feedback").gameObject;
            RectTransform big = uiPanel("FeedbackPanel", panel);
            Kit.Label("Text", big, "What do you think of the game? Tell us!");
            uiButton("FeedbackButton", big, "Give feedback");
            feedback.FeedbackPanel = big.gameObject;
            return feedback;
        }

        /// <summary>
        /// One builder for the three tutorial overlays: a panel with the given name, a Text label
        /// with the given text, and an OK button that has no listener here.
        /// </summary>
        static TutorialOverlay buildTutorial(Transform root, string name, string text)
        {
            RectTransform panel = uiPanel(name, root);
            TutorialOverlay overlay = panel.gameObject.AddComponent<TutorialOverlay>();
            Kit.Label("Text", panel, text);
            uiButton("OKButton", panel, "OK");
            return overlay;
        }

        /// <summary>
        /// Builds one high-score row: an Animator, a name label and a level label, and a 1-second
        /// wait before the player name shows. The result screen uses it twice.
        /// </summary>
        static EndlessHighScoreDisplay buildHighScoreDisplay(string name, Transform parent)
        {
            RectTransform rect = Kit.Panel(name, parent);
            rect.gameObject.AddComponent<Animator>();
            EndlessHighScoreDisplay display = rect.gameObject.AddComponent<EndlessHighScoreDisplay>();
            display.HumanNameLabel = Kit.Label("HumanNameLabel", rect);
            display.LevelReachedLabel = Kit.Label("LevelReachedLabel", rect);
            display.WaitBeforeShowingPlayerName = 1f;
            return display;
        }

        static EndlessResultScreen buildEndlessResultScreen(Transform root, Prefabs prefabs)
        {
            RectTransform panel = uiPanel("EndlessResultScreen", root);
            panel.gameObject.AddComponent<Animator>();
            EndlessResultScreen result = panel.gameObject.AddComponent<EndlessResultScreen>();
            Kit.Label("Title", panel, "Game Over");
            Kit.Label("HumanNameCaption", panel, "Human:");
            result.HumanNameLabel = Kit.Label("HumanNameLabel", panel);
            Kit.Label("LevelReachedCaption", panel, "Level reached:");
            result.LevelReachedLabel = Kit.Label("LevelReachedLabel", panel);
            Kit.Label("DifficultyCaption", panel, "Difficulty:");
            result.DifficultyLabel = Kit.Label("DifficultyLabel", panel);
            Kit.Label("HighScoresCaption", panel, "High scores");
            result.HighScoresContainer = uiPanel("HighScoresContainer", panel);
            // NotTopDisplay is a live child of the result panel. HighScoreDisplayPrefab is the
            // same kind of row built under prefabs.Root as a template, and up to
            // NumHighScoresToDisplay rows can be placed in HighScoresContainer.
            result.NotTopDisplay = buildHighScoreDisplay("NotTopDisplay", panel);
            result.HighScoreDisplayPrefab = buildHighScoreDisplay("EndlessHighScoreDisplay", prefabs.Root);
            result.NumHighScoresToDisplay = 5;
            uiButton("NextHumanButton", panel, "Next human");
            uiButton("MainMenuButton", panel, "Main menu");
            return result;
        }

        static ErrorWindow buildErrorWindow(Transform root)
        {
            RectTransform panel = uiPanel("ErrorWindow", root);
            ErrorWindow window = panel.gameObject.AddComponent<ErrorWindow>();
            Kit.Label("Title", panel, "Oh no! The game has crashed.");
            // When the first exception is logged, ErrorManager calls ErrorWindow.Show with the
            // message and the stack trace joined by a newline. It also stops time with
            // Time.timeScale = 0.
            window.stackTraceLabel = Kit.Label("StackTraceLabel", panel);
            window.contextInfoLabel = Kit.Label("ContextInfoLabel", panel);
            uiButton("ExitButton", panel, "Exit");
            return window;
        }

        static DifficultyShiftUI buildDifficultyShift(Transform root)
        {
            RectTransform panel = uiPanel("DifficultyShiftUI", root);
            panel.gameObject.AddComponent<Animator>();
            DifficultyShiftUI shift = panel.gameObject.AddComponent<DifficultyShiftUI>();
            shift.BgGlow = Kit.Picture("BgGlow", panel);
            Kit.Label("Caption", panel, "Difficulty increased!");
            // DifficultyImage starts with no sprite in this builder, and BgGlow is the only other
            // image DifficultyShiftUI holds.
            shift.DifficultyImage = Kit.Picture("DifficultyImage", panel);
            shift.SoundDelay = 0.5f;
            return shift;
        }

        static SaveDataResetDialog buildSaveDataResetDialog(Transform root)
        {
            // GameUIRoot.Start does not hide it: shown only when GameFlowManager finds corrupt save data.
            RectTransform panel = uiPanel("SaveDataResetDialog", root, false);
            SaveDataResetDialog dialog = panel.gameObject.AddComponent<SaveDataResetDialog>();
            Kit.Label("Message", panel, "Some save data could not be read and has been reset:");
            dialog.SaveFileLabel = Kit.Label("SaveFileLabel", panel);
            uiButton("CloseButton", panel, "OK");
            return dialog;
        }

        /// <summary>
        /// The ContinuePanel and FeedbackPanel both start inactive inside an active GhostWinUI
        /// panel, so at build time only the GhostWinUI object itself is active.
        /// </summary>
        static GhostWinUI buildGhostWinUI(Transform root)
        {
            RectTransform panel = uiPanel("GhostWinUI", root);
            GhostWinUI ghost = panel.gameObject.AddComponent<GhostWinUI>();
            RectTransform cont = uiPanel("ContinuePanel", panel, false);
            cont.gameObject.AddComponent<Animator>();
            Kit.Label("Title", cont, "The humans escaped!");
            uiButton("ContinueButton", cont, "Continue");
            uiButton("MainMenuButton", cont, "Main menu");
            ghost.ContinuePanel = cont.gameObject;
            RectTransform feedback = uiPanel("FeedbackPanel", panel, false);
            Kit.Label("Text", feedback, "Thanks for playing! What did you think?");
            uiButton("FeedbackButton", feedback, "Give feedback");
            ghost.FeedbackPanel = feedback.gameObject;
            return ghost;
        }

        /// <summary>
        /// The HUD pieces are built directly under root and are not stored on GameUIRoot. Each one
        /// that has a script holds its own references to its labels and images.
        /// </summary>
        static void buildHud(Transform root)
        {
            SubtitleTextField subtitles = Kit.Control<SubtitleTextField>("Subtitles", root);
            subtitles.TextField = Kit.Label("SubtitleText", subtitles.transform);

            // Each fact has a fixed caption label and a value label. Only the value labels and
            // NextHumanLabel go into HumanFactsUI.
            RectTransform facts = uiPanel("HumanFactsUI", root);
            HumanFactsUI humanFacts = facts.gameObject.AddComponent<HumanFactsUI>();
            humanFacts.NextHumanLabel = Kit.Label("NextHumanLabel", facts, "Next Human:");
            Kit.Label("NameCaption", facts, "Name:");
            humanFacts.NameLabel = Kit.Label("NameLabel", facts);
            Kit.Label("OccupationCaption", facts, "Occupation:");
            humanFacts.OccupationLabel = Kit.Label("OccupationLabel", facts);
            Kit.Label("AgeCaption", facts, "Age:");
            humanFacts.AgeLabel = Kit.Label("AgeLabel", facts);
            Kit.Label("FavColorCaption", facts, "Favourite color:");
            humanFacts.FavColorLabel = Kit.Label("FavColorLabel", facts);

            RectTransform round = uiPanel("RoundInfoDisplay", root);
            RoundInfoDisplay roundInfo = round.gameObject.AddComponent<RoundInfoDisplay>();
            Kit.Label("RoundCaption", round, "Round");
            roundInfo.RoundNumberLabel = Kit.Label("RoundNumberLabel", round);
            roundInfo.RoundNumberLabel.rectTransform.anchoredPosition = new Vector2(0f, 20f);
            roundInfo.DifficultyLabel = Kit.Label("DifficultyLabel", round);

            Image crosshairs = Kit.Picture("CrosshairsUI", root);
            // Only the Image component is disabled, not its GameObject. The object stays active,
            // so CrosshairsUI on it keeps running while nothing is drawn.
            crosshairs.enabled = false;
            crosshairs.gameObject.AddComponent<CrosshairsUI>();

            SwordSwingDisplay swing = Kit.Control<SwordSwingDisplay>("SwordSwingDisplay", root);
            swing.SwordRingTransform = Kit.Picture("SwordRing", swing.transform).rectTransform;
            // A Filled image lets the sword ring be drawn partly through fillAmount. The indicator
            // is a separate plain image.
            swing.SwordRingTransform.GetComponent<Image>().type = Image.Type.Filled;
            swing.SwordIndicatorTransform = Kit.Picture("SwordIndicator", swing.transform).rectTransform;

            // SaveDataPrinter goes onto a label that is created with no text.
            Kit.Label("SaveDataPrinter", root).gameObject.AddComponent<SaveDataPrinter>();

            // ComingUpUI has no script. It is only an inactive panel holding a fixed text label.
            RectTransform comingUp = uiPanel("ComingUpUI", root, false);
            Kit.Label("Text", comingUp, "Coming up!");

            Text pressE = Kit.Label("UpgradePressE", root, "Press E to upgrade");
            pressE.gameObject.AddComponent<Animator>();
            // The prompt follows a world transform at 1.5 units up on Y. It is deactivated only
            // after its Animator and FollowWorldTransform are added, so it starts hidden.
            pressE.gameObject.AddComponent<FollowWorldTransform>().Offset = new Vector3(0f, 1.5f, 0f);
            pressE.gameObject.SetActive(false);
        }
    }
}
