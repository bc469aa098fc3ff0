/*
 * Keeps the game's register of characters. A character adds itself on Start, moves from the living
 * to the dead list through OnCharacterDied, and is dropped from both when destroyed. Additions and
 * deaths are broadcast through GlobalEventManager. An enemy is any character that is neither
 * IsPlayer nor IsNeutral, and the spawn counter grows with each enemy registered until
 * ResetEnemySpawnedCount. The query methods scan the living list for FirstPersonMover characters
 * by facing angle or distance. The player is held apart and set through SetPlayer.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterTracker : Singleton<CharacterTracker>
{
    private List<Character> _livingCharacters;
    private List<Character> _deadCharacters;
    private int _enemiesSpawned;

    private FirstPersonMover _player;

    override public void Awake()
    {
        base.Awake();
        _livingCharacters = new List<Character>();
        _deadCharacters = new List<Character>();
    }

    public void SetPlayer(FirstPersonMover player)
    {
        _player = player;
    }

    public void TrackLivingCharacter(Character character)
    {
        _livingCharacters.Add(character);
        if (!character.IsPlayer && !character.IsNeutral)
        {
            _enemiesSpawned++;
        }
        Singleton<GlobalEventManager>.Instance.Dispatch("CharacterAdded", character);
    }

    /// <summary>
    /// Called from Character.onDeath, which runs once per character, so each character enters the
    /// dead list once.
    /// </summary>
    public void OnCharacterDied(Character character)
    {
        _livingCharacters.Remove(character);
        _deadCharacters.Add(character);
        Singleton<GlobalEventManager>.Instance.Dispatch("CharacterKilled", character);
    }

    public void ResetEnemySpawnedCount()
    {
        _enemiesSpawned = 0;
    }

    public int GetEnemiesSpawnedCount()
    {
        return _enemiesSpawned;
    }

    /// <summary>
    /// Returns the tracker's own list, not a copy, so changes made by the caller alter the
    /// tracker's state.
    /// </summary>
    public List<Character> GetDeadCharacters()
    {
        return _deadCharacters;
    }

    public void OnCharacterDestroyed(Character character)
    {
        if (_livingCharacters.Contains(character))
        {
            _livingCharacters.Remove(character);
        }

        if (_deadCharacters.Contains(character))
        {
            _deadCharacters.Remove(character);
        }
    }

    public FirstPersonMover GetPlayer()
    {
        return _player;
    }

    public bool IsPlayerAlive()
    {
        FirstPersonMover player = GetPlayer();
        if (player != null)
        {
            return player.IsAlive();
        }
        return false;
    }

    public Transform GetPlayerTransform()
    {
        FirstPersonMover player = GetPlayer();
        if (player != null)
        {
            return player.transform;
        }
        return null;
    }

    public bool HasLivingEnemies()
    {
        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            if (!_livingCharacters[i].IsPlayer && !_livingCharacters[i].IsNeutral)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a new list on each call, so the caller may keep or change it without touching the
    /// tracker.
    /// </summary>
    public List<Character> GetEnemyCharacters()
    {
        List<Character> enemies = new List<Character>();
        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            if (!_livingCharacters[i].IsPlayer && !_livingCharacters[i].IsNeutral)
            {
                enemies.Add(_livingCharacters[i]);
            }
        }
        return enemies;
    }

    /// <summary>
    /// Returns the opposite-side FirstPersonMover whose bearing from target is nearest target's
    /// facing yaw, within maxAngle degrees, or null if none qualifies. Side is decided by IsPlayer
    /// alone, so for a player target neutral characters count too. Example: maxAngle 30 and others
    /// at 25° and 10° off facing returns the one at 10°.
    /// </summary>
    public FirstPersonMover GetCharacterAtClosestAngleInDirection(FirstPersonMover target, float maxAngle)
    {
        FirstPersonMover closestOtherCharacter = null;
        // Starts above any possible difference, which is at most 180, so the first candidate
        // inside maxAngle always passes the comparison.
        float curAngle = 361f;
        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            FirstPersonMover otherCharacter = _livingCharacters[i] as FirstPersonMover;
            if (otherCharacter == null ||
                target.IsPlayer == _livingCharacters[i].IsPlayer)
            {
                continue;
            }

            Vector3 targetToOther = otherCharacter.transform.position - target.transform.position;
            float diff = Mathf.Abs(Mathf.DeltaAngle(WorldQueries.GetRotationYFromDirection(targetToOther), target.transform.eulerAngles.y));

            if (diff < maxAngle && diff < curAngle)
            {
                curAngle = diff;
                closestOtherCharacter = otherCharacter;
            }
        }

        return closestOtherCharacter;
    }

    /// <summary>
    /// Returns the first upright opposite-side character in list order, not the closest one. It
    /// must be within maxDistance, with its bearing inside ±60° of target's yaw plus angleYOffset.
    /// </summary>
    public FirstPersonMover GetLivingUprightEnemyInDirection(FirstPersonMover target, float maxDistance, float angleYOffset)
    {
        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            FirstPersonMover otherCharacter = _livingCharacters[i] as FirstPersonMover;
            if (otherCharacter == null || target == otherCharacter || otherCharacter.HasFallenDown() ||
                target.IsPlayer == otherCharacter.IsPlayer)
            {
                continue;
            }

            Vector3 targetToOther = otherCharacter.transform.position - target.transform.position;

            if (targetToOther.magnitude <= maxDistance)
            {
                float rotationY = WorldQueries.GetRotationYFromDirection(targetToOther);
                float angleDifference = Mathf.DeltaAngle(target.transform.eulerAngles.y + angleYOffset, rotationY);
                if (Mathf.Abs(angleDifference) < 60f)
                {
                    return otherCharacter;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Includes every upright FirstPersonMover in range whatever its side. Distance is measured in
    /// full 3D.
    /// </summary>
    public List<FirstPersonMover> GetLivingUprightCharactersAround(Vector3 position, float range)
    {
        List<FirstPersonMover> results = new List<FirstPersonMover>();

        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            FirstPersonMover otherCharacter = _livingCharacters[i] as FirstPersonMover;
            if (otherCharacter == null || otherCharacter.HasFallenDown())
            {
                continue;
            }

            if ((otherCharacter.transform.position - position).magnitude <= range)
            {
                results.Add(otherCharacter);
            }
        }

        return results;
    }
}
