/*
 * Spawns enemies by type. The first Enemies entry with a matching EnemyType supplies the prefab,
 * which is instantiated under the level world root and placed at the spawn position. It is turned
 * about Y to face lookAtPoint, and its spawn position is stored on its Character if it has one.
 */
using UnityEngine;

[System.Serializable]
public class EnemyConfiguration
{
	public EnemyType EnemyType;
	public Transform EnemyPrefab;
}

public class EnemyFactory : Singleton<EnemyFactory> 
{
	public EnemyConfiguration[] Enemies;
	public FloorTriggerProbe FloorTriggerProbePrefab;

	public Transform SpawnEnemy(EnemyType enemyType, Vector3 spawnPosition, Vector3 lookAtPoint)
	{
		EnemyConfiguration enemyConfig = GetEnemyConfiguration(enemyType);
		Transform enemyTransform = Instantiate<Transform>(enemyConfig.EnemyPrefab);
		enemyTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
		enemyTransform.position = spawnPosition;
		enemyTransform.eulerAngles = new Vector3(0f, WorldQueries.GetRotationYFromDirection(lookAtPoint - spawnPosition), 0f);

		// remember spawn position
		Character character = enemyTransform.GetComponent<Character>();
		if (character != null)
		{
			character.SetSpawnPosition(spawnPosition);
		}

		return enemyTransform;
	}

	private EnemyConfiguration GetEnemyConfiguration(EnemyType enemyType)
	{
		for (int i = 0; i < Enemies.Length; i++)
		{
			if (Enemies[i].EnemyType == enemyType)
			{
				return Enemies[i];
			}
		}
		// No matching entry yields null.
		return null;
	}
	
}
