/*
 * Component that only stores an EnemyType value on its GameObject.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public EnemyType EnemyType;
}
