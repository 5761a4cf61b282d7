using UnityEngine;

public class PooledObject : MonoBehaviour
{
	[System.NonSerialized]
	public string poolName;

	public void ReturnToPool()
	{
		PoolManager.p.ReturnPooledObject(this);
	}

	// Called every frame by the PoolManager while the object is registered as ticking
	public virtual void Tick()
	{
	}
}
