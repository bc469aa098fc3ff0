/*
 * Keeps callbacks with their due times and, each frame, runs every one that is due, in order of
 * due time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a delegate once a given amount of game time (scaled by Time.timeScale) has passed.
/// </summary>
public class DelegateScheduler : Singleton<DelegateScheduler>
{
    private class ScheduledDelegate
    {
        public Action Callback;
        public float TimeToRun;
    }

    private List<ScheduledDelegate> _scheduled = new List<ScheduledDelegate>();

    public void Schedule(Action callback, float seconds)
    {
        ScheduledDelegate scheduled = new ScheduledDelegate();
        scheduled.Callback = callback;
        scheduled.TimeToRun = Time.time + seconds;
        _scheduled.Add(scheduled);
    }

    void Update()
    {
        // Due entries are removed before any of them runs. A callback that schedules another with
        // zero delay therefore adds it for the next frame, not this one.
        List<ScheduledDelegate> due = _scheduled.FindAll(scheduled => Time.time >= scheduled.TimeToRun);
        if (due.Count == 0)
        {
            return;
        }
        _scheduled.RemoveAll(due.Contains);
        due.Sort((a, b) => a.TimeToRun.CompareTo(b.TimeToRun));
        for (int i = 0; i < due.Count; i++)
        {
            due[i].Callback();
        }
    }
}
