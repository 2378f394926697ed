/*
 * Drives a pooled projectile whose stats come from an sBullet asset. Spawn copies the asset's
 * values and the caller's aim into fields, FixedUpdate moves the body along that fixed direction
 * and counts down its lifetime, and OnTriggerEnter2D applies damage and particles when it touches
 * a tagged collider. Every end of life goes through Die, which stops the body, puts it back under
 * the pooler object and deactivates it for reuse.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
	public sBullet bulletSO;

	public Transform objectPooler;
	public GameObject parentGameObject;

	public ParticleColor particlesColor;

	float timeToLive;
	float damage;
	float speed;
	bool isPoisoned;
	float poisonDamage;
	Vector3 direction;
	Transform bulletSprite;
	public Rigidbody2D rBody;

	void Start()
	{
		bulletSprite = transform.Find("BulletSprite");
		bulletSprite.GetComponent<SpriteRenderer>().sprite = bulletSO.pic;
		objectPooler = GameObject.Find("ObjectPooler").transform;
		rBody = GetComponent<Rigidbody2D>();
	}

	void FixedUpdate()
	{
		if (DataHolder.isPaused)
			return;

		// Returning while paused also freezes this countdown, so paused time does not shorten the
		// bullet's life.
		timeToLive -= Time.fixedDeltaTime;
		if (timeToLive <= 0)
		{
			Die();
			return;
		}
		// Moves by position each physics step: a speed of 10 covers 0.2 units in a 0.02-second
		// step.
		rBody.MovePosition(rBody.position + (Vector2)direction * speed * Time.fixedDeltaTime);
		if (bulletSO.rotationSpeed != 0)
		{
			bulletSprite.Rotate(Vector3.forward, bulletSO.rotationSpeed * Time.fixedDeltaTime);
		}
	}

	public void Spawn(Vector3 dir, float angle, GameObject spawnedBy, float additionalDamage)
	{
		if (rBody == null)
		{
			rBody = GetComponent<Rigidbody2D>();
		}
		particlesColor = bulletSO.hitParticlesColor;
		timeToLive = bulletSO.timeToLive;
		// Adds the caller's bonus to the asset's base damage, e.g. 3 + 5 gives 8.
		damage = additionalDamage + bulletSO.damage;
		speed = bulletSO.speed;
		isPoisoned = bulletSO.isPoisoning;
		poisonDamage = bulletSO.poisonDamage;
		// The angle is negated, so a positive angle turns the bullet clockwise.
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, -angle);
		direction = dir.normalized;
		parentGameObject = spawnedBy;
	}

	public void Die()
	{
		rBody.velocity = Vector2.zero;
		rBody.angularVelocity = 0;
		rBody.angularDrag = 0;
		transform.parent = objectPooler;
		transform.position = Vector3.zero;
		gameObject.SetActive(false);
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.CompareTag("Monster"))
		{
			Monster monster = collider.GetComponent<Monster>();
			monster.Hurt(damage);

			DataHolder.Instance.particleManager.Emit(transform.position, ParticleSys.splash, monster.particlesColor);

			Die();
		}
		if (collider.CompareTag("Player"))
		{
			Player player = collider.GetComponent<Player>();
			player.Hurt(damage, isPoisoned, poisonDamage);

			DataHolder.Instance.particleManager.Emit(transform.position, ParticleSys.splash, particlesColor);

			Die();
		}
		if (collider.CompareTag("Wall"))
		{
			DataHolder.Instance.particleManager.Emit(transform.position, ParticleSys.sparkle, particlesColor);

			Die();
		}
	}
}
