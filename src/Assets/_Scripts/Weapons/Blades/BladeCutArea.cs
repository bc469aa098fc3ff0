/*
 * Cuts voxel body parts with a blade swept between two edge points. Trigger callbacks record each
 * touched body-part volume in two index-aligned lists: one of volumes and one of
 * frames-since-touched counters. Update asks each recorded part to cut along the area between last
 * frame's and this frame's edge positions. It then stores the new edge positions and drops volumes
 * not touched for three frames. Each enable draws a new attack ID and allows one impact sound per
 * attack.
 */
using UnityEngine;
using PicaVoxel;

using System.Collections.Generic;

public class BladeCutArea : MonoBehaviour
{
    public Transform EdgePoint1, EdgePoint2;

    public bool StartEnabled;
    public bool IsEnvironmentBlade;

    protected bool _isCuttingEnabled;

    /// <summary>
    /// These are the edge positions from the previous Update; together with the current ones they
    /// bound the area swept this frame.
    /// </summary>
    protected Vector3 _lastEdgePosition1, _lastEdgePosition2;

    /// <summary>
    /// Kept index-aligned with _framesSinceVolumeTouched; entries are added and removed in pairs.
    /// </summary>
    protected List<Volume> _volumesTouched = new List<Volume>();
    protected List<int> _framesSinceVolumeTouched = new List<int>();

    protected int _attackID;

    public bool KnockbackOnImpact = true;

    protected float _cuttingDisabledUntilTime;
    protected Character _immuneCharacter;

    protected bool _hasPlayedCuttingSoundForAttack = false;

    public void SetImmuneCharacter(Character character)
    {
        _immuneCharacter = character;
    }

    void Start()
    {
        if (StartEnabled)
        {
            SetSwordCuttingEnabled(true);
        }
    }

    public virtual void SetSwordCuttingEnabled(bool isEnabled)
    {
        _isCuttingEnabled = isEnabled;

        _volumesTouched.Clear();
        _framesSinceVolumeTouched.Clear();
        if (isEnabled)
        {
            _attackID = Singleton<AttackManager>.Instance.GetNextAttackID();
            _hasPlayedCuttingSoundForAttack = false;
        }
    }

    public void TemporarilyDisableCutting(float timeToWait)
    {
        // Cutting resumes on the first Update whose Time.time exceeds now plus timeToWait. Touched
        // volumes keep being recorded in the meantime.
        _cuttingDisabledUntilTime = Time.time + timeToWait;
    }

    public bool IsCuttingEnabled()
    {
        return _isCuttingEnabled;
    }

    protected virtual void Update()
    {
        if (_isCuttingEnabled && Time.time > _cuttingDisabledUntilTime)
        {
            for (int i = 0; i < _volumesTouched.Count; i++)
            {
                Volume volumeTouched = _volumesTouched[i];

                // Unity's null check also skips volumes destroyed since they were recorded.
                if (volumeTouched == null)
                {
                    continue;
                }

                MechBodyPart bodyPart = volumeTouched.GetComponent<MechBodyPart>();
                if (!bodyPart.CanBeDamaged)
                {
                    continue;
                }

                // This call uses both the previous and the current edge positions, so it must run
                // before they are overwritten below.
                bool didCutSomething = bodyPart.TryCutVolume(_lastEdgePosition1, _lastEdgePosition2, EdgePoint1.position, EdgePoint2.position, _attackID, KnockbackOnImpact);

                if (didCutSomething)
                {
                    FirstPersonMover limbOwner = bodyPart.transform.GetComponentInParent<FirstPersonMover>();
                    if (limbOwner != null)
                    {
                        onStruckOpponent(limbOwner);
                    }

                    // play sound from the struck body part; don't stack the sound
                    if (!_hasPlayedCuttingSoundForAttack)
                    {
                        _hasPlayedCuttingSoundForAttack = true;
                        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordImpacts, bodyPart.transform);
                    }
                }

            }
        }

        // Updated even while cutting is off or paused, so the first sweep after re-enabling starts
        // from last frame's pose rather than an older one.
        _lastEdgePosition1 = EdgePoint1.position;
        _lastEdgePosition2 = EdgePoint2.position;


        // forget volumes that have not been touched for a few frames
        for (int i = _framesSinceVolumeTouched.Count - 1; i >= 0; i--)
        {
            _framesSinceVolumeTouched[i]++;
            // Triggers reset a counter to 0, and a volume with no contact is dropped on the third
            // Update after its last touch. The loop walks backward so that RemoveAt keeps the
            // earlier indices valid.
            if (_framesSinceVolumeTouched[i] >= 3)
            {
                _framesSinceVolumeTouched.RemoveAt(i);
                _volumesTouched.RemoveAt(i);
            }
        }

    }

    /// <summary>
    /// Hook for subclasses, called once per successful cut on a part that sits inside a
    /// FirstPersonMover.
    /// </summary>
    protected virtual void onStruckOpponent(FirstPersonMover limbOwner)
    {
    }

    public void ClearVolumesTouched()
    {
        _framesSinceVolumeTouched.Clear();
        _volumesTouched.Clear();
    }

    void OnTriggerStay(Collider otherCollider)
    {
        // Forwarding stay events keeps resetting the counter for volumes in continuous contact.
        OnTriggerEnter(otherCollider);
    }

    void OnTriggerEnter(Collider otherCollider)
    {
        if (!_isCuttingEnabled)
        {
            return;
        }

        // see if we're cutting the chunk
        // check the chunk instead of the volume because volume may not be in it for enviro pieces
        Chunk chunk = otherCollider.GetComponent<Chunk>();
        if (chunk != null)
        {
            // complicated due to moving voxels and sibling body part chunks
            // we get the Voxels, then the main volume, then the body part organizer, and then the body part
            Volume touchedVolume = chunk.transform.parent.parent.parent.GetComponent<Volume>();
            if (touchedVolume)
            {
                MechBodyPart bodyPart = touchedVolume.GetComponent<MechBodyPart>();
                if (bodyPart != null)
                {
                    // ignore collisions with ourselves
                    if (_immuneCharacter != null)
                    {
                        if (bodyPart.GetOwner() == _immuneCharacter)
                        {
                            return;
                        }
                    }

                    if (IsEnvironmentBlade && !bodyPart.CanBeDamagedByEnvironment)
                    {
                        // Raised on every such contact, including repeated stay events.
                        Singleton<GlobalEventManager>.Instance.Dispatch("EnvironmentBladeFailedToCut");
                        return;
                    }

                    // add the volume if needed
                    if (!_volumesTouched.Contains(touchedVolume))
                    {
                        _volumesTouched.Add(touchedVolume);
                        _framesSinceVolumeTouched.Add(0);
                    }
                    int index = _volumesTouched.IndexOf(touchedVolume);
                    _framesSinceVolumeTouched[index] = 0; // reset its life
                }
            }
        }

    }
}
