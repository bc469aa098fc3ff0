/*
 * Keeps a list of the enemy AI controllers it has switched off, either one teleported spawn at a
 * time or every tracked enemy at once. ActivateEnemyAI turns them all back on and empties the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIManager : Singleton<AIManager> {

	private List<AIController> _disabledAIControllers;

	public override void Awake()
	{
		base.Awake ();

		_disabledAIControllers = new List<AIController>();
	}

	public void OnEnemySpawnedFromSpawnPoint(Transform spawnedEnemy)
	{
		AIController aIController = spawnedEnemy.GetComponent<AIController>();
		if (aIController != null)
		{
			// since enemies were teleported in, turn off ai controller since pathfinding doesn't know where they are anymore
			aIController.enabled = false;
			_disabledAIControllers.Add(aIController);

		}
	}

	public void DeactivateEnemyAI()
	{
		List<Character> enemyCharacters = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
		for (int i = 0; i < enemyCharacters.Count; i++)
		{
			AIController aIController = enemyCharacters[i].GetComponent<AIController>();
			if (aIController != null)
			{
				aIController.enabled = false;
				_disabledAIControllers.Add(aIController);
				
			}
		}
	}

	public void ActivateEnemyAI()
	{
		for (int i = 0; i < _disabledAIControllers.Count; i++)
		{
			// Destroyed controllers compare equal to null in Unity, so entries destroyed since
			// being listed are skipped.
			if (_disabledAIControllers[i] != null)
			{
				_disabledAIControllers[i].enabled = true;
			}
		}
		_disabledAIControllers.Clear();
	}

	public void OnAIControllerDestroyed(AIController aIController)
	{
		// List.Remove drops only the first match, so a controller listed twice keeps one entry.
		if (_disabledAIControllers.Contains(aIController))
		{
			_disabledAIControllers.Remove(aIController);
		}
	}


}
