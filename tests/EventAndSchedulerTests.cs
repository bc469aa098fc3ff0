/*
 * Tests GlobalEventManager listener handling during a dispatch, one-shot and typed listeners, and
 * DelegateScheduler timing in game time. Each test resets the engine loop in its constructor. Time
 * moves only through runFor, which steps EngineLoop frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EventAndSchedulerTests
{
    public EventAndSchedulerTests()
    {
        EngineLoop.Reset();
    }

    private static T create<T>() where T : MonoBehaviour
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    [Fact]
    public void ListenersMayRemoveThemselvesOrAddOthersDuringADispatch()
    {
        GlobalEventManager events = create<GlobalEventManager>();
        List<string> calls = new List<string>();
        Action late = () => calls.Add("late");
        Action selfRemoving = null;
        // The lambda refers to its own variable, so the variable is declared as null first and
        // assigned afterwards. This lets the lambda pass itself to RemoveEventListener.
        selfRemoving = () => { calls.Add("self"); events.RemoveEventListener("Ping", selfRemoving); };
        events.AddEventListener("Ping", selfRemoving);
        events.AddEventListener("Ping", () => { calls.Add("adder"); events.AddEventListener("Ping", late); });

        events.Dispatch("Ping");
        // "late" is added during the dispatch but is not called in that same dispatch, and the
        // self-removing listener is called once.
        Assert.Equal(new[] { "self", "adder" }, calls);

        calls.Clear();
        // Removing late undoes the add from the first dispatch. Adder adds it again during this
        // dispatch, and again it is not heard.
        events.RemoveEventListener("Ping", late);
        events.Dispatch("Ping");
        Assert.Equal(new[] { "adder" }, calls);
    }

    [Fact]
    public void AListenerAddedOnceHearsOnlyTheFirstDispatch()
    {
        GlobalEventManager events = create<GlobalEventManager>();
        int heard = 0;
        events.AddEventListenerOnce("LevelDefeated", () => heard++);
        events.Dispatch("LevelDefeated");
        events.Dispatch("LevelDefeated");
        Assert.Equal(1, heard);
    }

    [Fact]
    public void ATypedEventHandsItsArgumentToTypedListeners()
    {
        GlobalEventManager events = create<GlobalEventManager>();
        float cost = 0;
        events.AddEventListener<float>("InsufficientEnergyAttempt", value => cost = value);
        events.Dispatch("InsufficientEnergyAttempt", 1.5f);
        Assert.Equal(1.5f, cost);
    }

    [Fact]
    public void AScheduledDelegateRunsOnceItsGameTimeHasPassed()
    {
        DelegateScheduler scheduler = create<DelegateScheduler>();
        int runs = 0;
        // Nothing runs after 0.9 s. One run happens once about 1.1 s have passed, and there is no
        // repeat in the following second.
        scheduler.Schedule(() => runs++, 1f);
        runFor(0.9f);
        Assert.Equal(0, runs);
        runFor(0.2f);
        Assert.Equal(1, runs);
        runFor(1f);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void ScheduledTimeIsGameTimeSoASlowedGameWaitsLonger()
    {
        DelegateScheduler scheduler = create<DelegateScheduler>();
        bool ran = false;
        // At half speed, 1.5 real seconds give about 0.75 s of game time, which is too little.
        // Another 0.6 s brings it to about 1.05 s.
        Time.timeScale = 0.5f;
        scheduler.Schedule(() => ran = true, 1f);
        runFor(1.5f);
        Assert.False(ran);
        runFor(0.6f);
        Assert.True(ran);
    }

    private static void runFor(float realSeconds)
    {
        // Runs about ceil(realSeconds / FrameStep) frames; float accumulation in t can add one
        // more.
        for (float t = 0; t < realSeconds; t += EngineLoop.FrameStep)
        {
            EngineLoop.Frame();
        }
    }
}
