/*
 * Shows the player's EnergySource as a bar whose width is WidthPerEnergy per unit of max energy,
 * with a divider between units. Global events rebuild the layout when the player appears or max
 * energy changes, and rescale the bar on weapon or jetpack changes. Update refreshes the fill
 * every frame. When energy drops, or a request fails for lack of energy, a short-lived pooled glow
 * marks the energy involved. Listeners added in Start are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyUI : MonoBehaviour
{
    public Image FillImage;
    public RectTransform GlowFill;
    public RectTransform DividerPrefab;
    public PooledPrefab ConsumeGlowHolderPrefab;
    public RectTransform DividerContainer;
    public float WidthPerEnergy = 20f;
    public Text InsufficientEnergyText;

    public float ActiveScale;
    public float InactiveScale;
    public ITweenHash ScaleUpHash;
    public ITweenHash ScaleDownHash;

    public float InsufficientLabelDuration;
    /// <summary>
    /// Time after which Update hides the error label; each new error pushes it back.
    /// </summary>
    private float _timeToHideInsufficientEnergyLabel;

    /// <summary>
    /// Energy seen last frame, used to detect drops worth a consume glow.
    /// </summary>
    private float _lastAmount;

    private void Start()
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if (player != null)
        {
            // If no player exists yet, the layout waits for the CharacterAdded event.
            setupUI();
        }

        Singleton<GlobalEventManager>.Instance.AddEventListener<Character>(
            "CharacterAdded",
            onCharacterAdded
        );
        Singleton<GlobalEventManager>.Instance.AddEventListener<float>(
            "InsufficientEnergyAttempt",
            onInsufficientEnergyAttempt
        );
        Singleton<GlobalEventManager>.Instance.AddEventListener(
            "MaxEnergyChanged",
            onMaxEnergyChanged
        );

        Singleton<GlobalEventManager>.Instance.AddEventListener(
            "PlayerWeaponChanged",
            refreshSize
        );
        Singleton<GlobalEventManager>.Instance.AddEventListener(
            "PlayerJetpackEngaged",
            refreshSize
        );
        Singleton<GlobalEventManager>.Instance.AddEventListener(
            "PlayerJetpackDisengaged",
            refreshSize
        );

        InsufficientEnergyText.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<Character>(
            "CharacterAdded",
            onCharacterAdded
        );
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<float>(
            "InsufficientEnergyAttempt",
            onInsufficientEnergyAttempt
        );
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(
            "MaxEnergyChanged",
            onMaxEnergyChanged
        );

        Singleton<GlobalEventManager>.Instance.RemoveEventListener(
            "PlayerWeaponChanged",
            refreshSize
        );
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(
            "PlayerJetpackEngaged",
            refreshSize
        );
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(
            "PlayerJetpackDisengaged",
            refreshSize
        );
    }

    public void Show()
    {
        // Show still respects the debug setting to hide UI.
        gameObject.SetActive(!Singleton<DebugManager>.Instance.HideUI);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void onMaxEnergyChanged()
    {
        setupUI();
    }

    private void onCharacterAdded(Character character)
    {
        if (character.IsPlayer)
        {
            setupUI();
        }
    }

    private void setupUI()
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if (player == null)
        {
            return;
        }

        EnergySource energySource = player.GetEnergySource();

        // Old dividers are cleared first so repeated setups don't stack them.
        TransformUtils.DestroyAllChildren(DividerContainer);
        GetComponent<RectTransform>().sizeDelta = new Vector2(
            WidthPerEnergy * energySource.GetMaxEnergy(),
            GetComponent<RectTransform>().sizeDelta.y
        );

        // One divider goes between each pair of whole units; max 3 gives 2 dividers at 20 and 40
        // when WidthPerEnergy is 20, and max 3.5 still gives 2.
        int lines = Mathf.FloorToInt(energySource.GetMaxEnergy() - 1);
        for (int i = 0; i < lines; i++)
        {
            RectTransform divider = Instantiate(DividerPrefab);
            divider.SetParent(DividerContainer, false);
            divider.anchoredPosition = new Vector2(WidthPerEnergy * (i + 1), 0f);
        }

        FillImage.fillAmount = energySource.GetCurrentEnergy() / energySource.GetMaxEnergy();
    }

    private void Update()
    {
        if (
            InsufficientEnergyText.gameObject.activeSelf
            && Time.time > _timeToHideInsufficientEnergyLabel
        )
        {
            // The label is hidden before the player check, so it times out even when no player is
            // present.
            InsufficientEnergyText.gameObject.SetActive(false);
        }

        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if (player == null)
        {
            return;
        }
        EnergySource energySource = player.GetEnergySource();
        if (energySource != null)
        {
            float currentLevel = energySource.GetCurrentEnergy();
            FillImage.fillAmount = currentLevel / energySource.GetMaxEnergy();
            // The glow width subtracts twice its anchored X offset; at x = 2 and level 1.5 with 20
            // per unit, it is -4 + 30 = 26.
            GlowFill.sizeDelta = new Vector2(
                -GlowFill.anchoredPosition.x * 2f + currentLevel * WidthPerEnergy,
                GlowFill.sizeDelta.y
            );

            // Only decreases show a glow. A drop from 2.5 to 1.5 shows a glow starting at 30 that
            // is 20 wide, and refills are ignored.
            if (_lastAmount > currentLevel)
            {
                showGlow(currentLevel, _lastAmount - currentLevel, "Consume");
            }
            _lastAmount = energySource.GetCurrentEnergy();
        }
    }

    private void onInsufficientEnergyAttempt(float requestedAmount)
    {
        // Unlike a consume glow, this one starts at the left edge and spans the amount that was
        // requested.
        showGlow(0f, requestedAmount, "InsufficientAmount");
        SetErrorLabelVisible("Not Enough Energy!");
    }

    public void SetErrorLabelVisible(string text)
    {
        InsufficientEnergyText.text = text;
        InsufficientEnergyText.gameObject.SetActive(true);
        _timeToHideInsufficientEnergyLabel = Time.time + InsufficientLabelDuration;
    }

    private void showGlow(float position, float energyAmount, string animationName)
    {
        RectTransform sizeControl = (RectTransform)ConsumeGlowHolderPrefab.InstantiateNewObject();
        sizeControl.SetParent(transform, false);
        sizeControl.anchoredPosition = new Vector2(position * WidthPerEnergy, 0f);
        sizeControl.sizeDelta = new Vector2(
            energyAmount * WidthPerEnergy,
            sizeControl.sizeDelta.y
        );
        sizeControl.GetComponent<Animator>().Play(animationName, 0, 0f);
        // The glow instance returns to the pool after one second.
        sizeControl.GetComponent<DestroyPooledAfterWait>().StartCountdown(1f);
    }

    private void refreshSize()
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        // The meter scales up while the bow is equipped or the jetpack is engaged, and stays small
        // when there is no player.
        bool shouldBigMeter =
            player != null
            && (
                player.GetEquippedWeaponType() == WeaponType.Bow
                || player.IsJetpackEngaged()
            );
        if (shouldBigMeter)
        {
            GetComponent<ITweenMover>().ScaleTo(Vector3.one * ActiveScale, ScaleUpHash, null);
        }
        else
        {
            GetComponent<ITweenMover>().ScaleTo(Vector3.one * InactiveScale, ScaleDownHash, null);
        }
    }
}
