/*
 * Applies a temporary time scale that Update counts down in real time and then restores, and
 * switches to PausedTimeScale while a pause is open. _isGamePaused and _hasDistortedTimeScale
 * decide which scale comes back when either one ends.
 */
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
	public float PausedTimeScale;
	float _lastRealTimeSinceStartup;
	float _timeUntilTimescaleRestored;
	bool _hasDistortedTimeScale;
	float _distortedTimeScale;
	bool _isGamePaused;

	public void SetTimeScaleForSeconds(float timeScale, float waitBeforeRestore)
	{
		_hasDistortedTimeScale = true;
		_distortedTimeScale = timeScale;
		Time.timeScale = timeScale;
		_timeUntilTimescaleRestored = waitBeforeRestore;
	}

	public void OnGamePaused()
	{
		_isGamePaused = true;
		// A distortion of 0.1 or less is kept while paused, so 0.05 stays 0.05, while 0.5 becomes
		// PausedTimeScale.
		if (!_hasDistortedTimeScale || _distortedTimeScale > 0.1f)
		{
			Time.timeScale = PausedTimeScale;
		}
	}

	public void OnGameUnPaused()
	{
		if (Singleton<ErrorManager>.Instance != null && Singleton<ErrorManager>.Instance.HasCrashed())
		{
			return;
		}

		if (_hasDistortedTimeScale)
		{
			Time.timeScale = _distortedTimeScale;
		}
		else
		{
			Time.timeScale = 1.0f;
		}

		_isGamePaused = false;
	}

	public void RestoreTimeScale()
	{
		if (_isGamePaused)
		{
			Time.timeScale = PausedTimeScale;
		}
		else
		{
			Time.timeScale = 1.0f;
		}

		_hasDistortedTimeScale = false;
	}

	void Update()
	{
		if (_hasDistortedTimeScale)
		{
			// Unscaled time keeps the countdown independent of the scale it has set.
			float realTimeDeltaTime = Time.realtimeSinceStartup - _lastRealTimeSinceStartup;
			_timeUntilTimescaleRestored -= realTimeDeltaTime;
			if (_timeUntilTimescaleRestored <= 0.0f && !Singleton<ErrorManager>.Instance.HasCrashed())
			{
				RestoreTimeScale();
			}
		}
		_lastRealTimeSinceStartup = Time.realtimeSinceStartup;
	}
}
