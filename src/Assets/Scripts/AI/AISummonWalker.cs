/*
 * Whenever the timer has passed and no spawn is pending, schedules a spawn after a random
 * SummonInterval delay and waits that long; the zero start time triggers on the first frame.
 */
using UnityEngine;

public class AISummonWalker : AIController 
{
	public MinMaxRange SummonInterval;

	private SummonWalker _summonWalker;
	private float _timeToSummon;

	private void Start()
	{
		_summonWalker = GetComponent<SummonWalker>();
	}

	private void Update()
	{
		if (Time.time > _timeToSummon && !_summonWalker.HasScheduledSpawn())
		{
			float delay = SummonInterval.GetRandomValue();
			_summonWalker.ScheduleNextSpawn(delay);
			_timeToSummon = Time.time + delay;
		}
	}
}
