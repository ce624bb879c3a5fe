using UnityEngine;

/// <summary>
/// Marks an object handed out by a GameObjectPool.
/// </summary>
public class PooledGameObject : MonoBehaviour
{
	public GameObjectPool parentPool;
}
