/*
 * Same movement, lifetime and hit handling as the sBullet-driven projectile, but every stat lives
 * in public fields set by Setup, so each shot can get its own sprite, speed, damage, poison and
 * spin without an asset. Spawn only re-aims and replaces damage, leaving the other fields as the
 * last Setup or the inspector left them. Die returns the object to the pooler parent and
 * deactivates it so it can be handed out again.
 */
using UnityEngine;

public class BulletNew : MonoBehaviour
{
	[HideInInspector]
	public Transform objectPooler;
	[HideInInspector]
	public GameObject parentGameObject;

	public ParticleColor particlesColor;

	public float timeToLive;
	public bool isCritical;
	public float damage;
	public float speed;
	public bool isPoisoned;
	public float poisonDamage;
	public Vector3 direction;
	public float rotationSpeed;
	[Space]
	[SerializeField]
	Transform bulletImageTransform;
	public Rigidbody2D rBody;
	public SpriteRenderer spriteRenderer;

	void Start()
	{
		// Die reparents to this, so the scene must hold an object named ObjectPooler.
		objectPooler = GameObject.Find("ObjectPooler").transform;
	}

	void FixedUpdate()
	{
		if (DataHolder.isPaused)
			return;

		timeToLive -= Time.fixedDeltaTime;
		if (timeToLive <= 0)
		{
			Die();
			return;
		}
		rBody.MovePosition(rBody.position + (Vector2)direction * speed * Time.fixedDeltaTime);
		if (rotationSpeed != 0)
		{
			bulletImageTransform.Rotate(Vector3.forward, rotationSpeed * Time.fixedDeltaTime);
		}
	}

	public void Setup(Sprite sprite, ParticleColor _particleColor, Vector3 _direction, float angle, float _speed, float _timeToLive,
		bool _isPoisoned, float _poisonDamage, float _rotationSpeed, float _damage, bool _isCritical, GameObject spawnedBy)
	{
		// Fetched lazily in case the body was not assigned in the inspector.
		if (rBody == null)
		{
			rBody = GetComponent<Rigidbody2D>();
		}
		spriteRenderer.sprite = sprite;
		particlesColor = _particleColor;
		// Normalized so speed alone sets the distance per second.
		direction = _direction.normalized;
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, -angle);
		speed = _speed;
		timeToLive = _timeToLive;
		isPoisoned = _isPoisoned;
		poisonDamage = _poisonDamage;
		rotationSpeed = _rotationSpeed;
		damage = _damage;
		isCritical = _isCritical;
		parentGameObject = spawnedBy;
	}

	public void Spawn(Vector3 dir, float angle, GameObject spawnedBy, int additionalDamage)
	{
		if (rBody == null)
		{
			rBody = GetComponent<Rigidbody2D>();
		}
		// Damage is overwritten here, not added to what Setup gave.
		damage = additionalDamage;
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, -angle);
		direction = dir.normalized;
		parentGameObject = spawnedBy;
	}

	public void Die()
	{
		// Clears velocities so the object starts still when it is reused.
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
