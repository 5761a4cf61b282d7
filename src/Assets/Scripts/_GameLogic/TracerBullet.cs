using UnityEngine;

// A pooled tracer that flies from the muzzle along the shot direction and goes back to its pool when its life is over
public class TracerBullet : PooledObject
{
	public float speed = 80f;

	private Vector3 direction;
	private float lifeLeft;

	public void InitializeBullet(Vector3 from, Vector3 dir, float lifeTime)
	{
		direction = dir.normalized;
		transform.position = from;
		transform.rotation = Quaternion.LookRotation(direction);
		lifeLeft = lifeTime;
		PoolManager.p.addTickingObject(this);
	}

	public override void Tick()
	{
		transform.position += direction * speed * Time.deltaTime;
		lifeLeft -= Time.deltaTime;
		if (lifeLeft <= 0f)
		{
			ReturnToPool();
		}
	}
}
