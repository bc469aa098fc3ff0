using UnityEngine;

/// <summary>
/// Used to track ammunition for Thundergun,
///
/// Two major points of interest:
/// Energy is filled at a constant rate to whatever `MaxEnergy`
/// Max Energy is unlocked overtime and kept between levels
/// </summary>
public class EnergySource : MonoBehaviour
{
    /// <summary>
    /// Energy refills over time up to the max. A changed max refills to the new max.
    /// </summary>
    public float StartEnergy;
    public float FillRate;

    private float _currentLevel;
    private float _maxEnergy = 1f;
    private float _fillRateMultiplier = 1f;

    private void Awake()
    {
        // Starts full, at the default max of 1.
        _currentLevel = _maxEnergy;
    }

    public void SetMaxEnergy(float value)
    {
        // Setting the same max keeps the current level, but the event is dispatched either way.
        if (_maxEnergy != value)
        {
            _currentLevel = value;
        }
        _maxEnergy = value;
        Singleton<GlobalEventManager>.Instance.Dispatch("MaxEnergyChanged");
    }

    public void SetFillRateMultiplier(float value)
    {
        _fillRateMultiplier = value;
    }

    public float GetMaxEnergy()
    {
        return _maxEnergy;
    }

    public float GetCurrentEnergy()
    {
        return _currentLevel;
    }

    private void Update()
    {
        // Refill is scaled by the multiplier and capped at the max each frame.
        _currentLevel += _fillRateMultiplier * FillRate * Time.deltaTime;
        if (_currentLevel > _maxEnergy)
        {
            _currentLevel = _maxEnergy;
        }
    }

    /// <summary>
    /// Fills __up to 1 * _maxEnergy__
    /// Used to refund immediately
    /// </summary>
    /// <param name="energyAmount"></param>
    public void Credit(float energyAmount)
    {
        _currentLevel += energyAmount;
        if (_currentLevel > _maxEnergy)
        {
            _currentLevel = _maxEnergy;
        }
    }

    public bool CanConsume(float energyLevel)
    {
        return _currentLevel >= energyLevel;
    }

    public void Consume(float energyAmount)
    {
        // No clamp here, so the level can drop below zero unless CanConsume is checked first.
        _currentLevel -= energyAmount;
    }
}
