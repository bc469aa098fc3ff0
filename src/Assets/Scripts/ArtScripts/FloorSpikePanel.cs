/*
 * When triggered, fires its spikes one after another, WaitBetweenSpikes apart. It ignores further
 * triggers until the whole sequence plus a cooldown has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloorSpikePanel : MonoBehaviour
{
    public FloorSpike[] Spikes;
    public float WaitBetweenSpikes;
    public float WaitBeforeNextActivation;

    private float _timeToEnableActivationAgain;

    public void OnTriggerEnter()
    {
        if (Time.time > _timeToEnableActivationAgain)
        {
            // Example: 4 spikes 0.2 s apart and a 1 s cooldown re-arm the panel 0.8 + 1 = 1.8 s
            // after activation.
            _timeToEnableActivationAgain = Time.time + WaitBeforeNextActivation + WaitBetweenSpikes * Spikes.Length;
            StartCoroutine(activateSpikes());
        }
    }

    private IEnumerator activateSpikes()
    {
        for (int i = 0; i < Spikes.Length; i++)
        {
            Spikes[i].StabUp();
            yield return new WaitForSeconds(WaitBetweenSpikes);
        }
    }
}
