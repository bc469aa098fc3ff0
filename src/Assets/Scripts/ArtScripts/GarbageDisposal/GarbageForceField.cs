/*
 * A barrier that knocks back living player movers with SendFalling when they touch it. Each hit
 * plays a repulse sound, announcer speech, particles and an animation. The field can be switched
 * on or off, or torn down with a timed overload sequence. One inverted flag, shared by the trigger
 * handler and the public methods, decides whether the field repulses. ResetForcefield restores the
 * visuals but leaves repulsion off until SetRepulsionEnabled(true) is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GarbageForceField : MonoBehaviour
{
    public Vector3 RepulsionDirection;
    public float RepulseMultiplier;
    public float AccessDeniedSoundDelay;
    public ParticleSystem ForcefieldRepulseVFX;
    public ParticleSystem ForcefieldDisableVFX;
    public GameObject[] ForcefieldRenderers;
    /// <summary>
    /// When set, only movers flagged IsNeutral are pushed back; all others pass through.
    /// </summary>
    public bool RepulseOnlyClones;

    /// <summary>
    /// Inverted flag: its default of false means the field repulses from the start.
    /// </summary>
    private bool _isRepulsionDisabled;

    public void OnTriggerEnter(Collider otherCollider)
    {
        if (_isRepulsionDisabled || otherCollider.attachedRigidbody == null)
        {
            return;
        }

        FirstPersonMover playerMover = otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>();
        if (playerMover != null && playerMover.IsPlayer && playerMover.IsAlive())
        {
            if (RepulseOnlyClones && !playerMover.IsNeutral)
            {
                return;
            }

            playerMover.SendFalling(RepulsionDirection, RepulseMultiplier);
            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ForcefieldRepulse, transform, 0, false);
            Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceAccessDenied", AccessDeniedSoundDelay);
            // The announcement is requested on every hit, but the character line plays only when
            // nobody is already speaking.
            if (!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking())
            {
                string speechToPlay = RepulseOnlyClones ? "CloneRepulsedByElevator" : "RepulsedByGarbageForceField";
                Singleton<SpeechAudioManager>.Instance.PlaySequence(speechToPlay, false, 3);
            }
            ForcefieldRepulseVFX.Play();
            // Keeps the effect's own X and moves it to the intruder's Y and Z, so the burst
            // appears at the point of contact.
            ForcefieldRepulseVFX.transform.position = new Vector3(ForcefieldRepulseVFX.transform.position.x, otherCollider.attachedRigidbody.position.y, otherCollider.attachedRigidbody.position.z);

            Animator animator = GetComponent<Animator>();
            // Restarts from time 0 so that repeated hits replay the animation from the beginning.
            animator.Play("Repulse", 0, 0);
        }
    }

    public void ResetForcefield()
    {
        // Repulsion stays off after a reset; GarbageManager turns it back on when collection
        // starts.
        _isRepulsionDisabled = true;
        ForcefieldDisableVFX.gameObject.SetActive(false);
        for (int i = 0; i < ForcefieldRenderers.Length; i++)
        {
            ForcefieldRenderers[i].SetActive(true);
        }
    }

    public void SetRepulsionEnabled(bool value)
    {
        _isRepulsionDisabled = !value;
    }

    public void DisableForcefieldWithAnimation()
    {
        _isRepulsionDisabled = true;
        StartCoroutine(hideForceField());
    }

    /// <summary>
    /// Timeline: wait 2 s, then play the overload effects, the DisableIntro animation and the
    /// global sound; after 3 more seconds, play Disable and hide the renderers, 5 s after the call
    /// in total.
    /// </summary>
    private IEnumerator hideForceField()
    {
        yield return new WaitForSeconds(2);

        ForcefieldDisableVFX.gameObject.SetActive(true);
        ForcefieldDisableVFX.Play();
        ForcefieldRepulseVFX.transform.localPosition = new Vector3(0, 0, -1);

        Animator animator = GetComponent<Animator>();
        animator.Play("DisableIntro", 0, 0);

        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.ForcefieldOverload, 0);

        yield return new WaitForSeconds(3);
        animator.Play("Disable", 0, 0);

        for (int i = 0; i < ForcefieldRenderers.Length; i++)
        {
            ForcefieldRenderers[i].SetActive(false);
        }
    }
}
