using UnityEngine;

/// <summary>
/// Pooled enemy: Spawn copies its values from monsterSO, so a reused monster starts fresh. It
/// chases the player, shoots from its bullet pool when close enough and drops loot on death.
/// </summary>
public class Monster : MonoBehaviour
{
    public sMonster monsterSO;

    public ParticleColor particlesColor;

    float health;
    float shotTimer;
    bool isAlive;
    Rigidbody2D rBody;
    SpriteRenderer spriteRenderer;

    // Bullets start this far out along the shot so they do not hit the monster itself.
    const float bulletStartDistance = 0.6f;

    public void Spawn()
    {
        // Spawn can run before Start on a freshly activated object.
        if (rBody == null)
        {
            rBody = GetComponent<Rigidbody2D>();
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
        health = monsterSO.maxHealth;
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = monsterSO.pic;
        }
        particlesColor = monsterSO.hitParticlesColor;
        shotTimer = monsterSO.shotInterval;
        isAlive = true;
    }

    void FixedUpdate()
    {
        if (!isAlive || DataHolder.isPaused || DataHolder.Instance.player == null)
            return;

        Vector2 toPlayer = (Vector2)DataHolder.Instance.player.transform.position - rBody.position;
        float step = monsterSO.maxSpeed * Time.fixedDeltaTime;
        // Stops on the player instead of stepping past it and back.
        if (toPlayer.magnitude <= step)
        {
            rBody.MovePosition(rBody.position + toPlayer);
        }
        else
        {
            rBody.MovePosition(rBody.position + toPlayer.normalized * step);
        }
    }

    void Update()
    {
        if (!isAlive || DataHolder.isPaused || DataHolder.Instance.player == null)
            return;

        shotTimer -= Time.deltaTime;
        if (shotTimer <= 0f && Vector2.Distance((Vector2)transform.position, (Vector2)DataHolder.Instance.player.transform.position) <= monsterSO.distanceWhenShot)
        {
            Shoot();
            shotTimer = monsterSO.shotInterval;
        }
    }

    void Shoot()
    {
        Vector3 direction = DataHolder.Instance.player.transform.position - transform.position;
        direction.z = 0f;
        direction = direction.normalized;

        GameObject bulletObject = ObjectPooler.Instance.SpawnFromPool(monsterSO.poolBulletName, transform.position + direction * bulletStartDistance);
        if (bulletObject == null)
            return;

        // Bullet.Spawn negates the angle into its z rotation.
        float angle = -Vector3.SignedAngle(Vector3.up, direction, Vector3.forward);
        bulletObject.GetComponent<Bullet>().Spawn(direction, angle, gameObject, monsterSO.additionalDamage);
    }

    public void Hurt(float damage)
    {
        if (!isAlive)
            return;

        health -= damage;
        DataHolder.Instance.combatTextController.SpawnCombatText(Mathf.Ceil(damage).ToString(), Camera.main.WorldToScreenPoint(transform.position));

        if (health <= 0f)
        {
            Die();
        }
    }

    void Die()
    {
        isAlive = false;
        Vector3 position = transform.position;

        Player player = DataHolder.Instance.player;
        if (player != null)
        {
            // ExperienceGain is a percentage: 10 gives 10% more XP.
            player.GetXP((ulong)(monsterSO.xpGives * (1.0 + player.stats.ExperienceGain / 100.0)));
        }

        if (monsterSO.possibleDrop != null)
        {
            foreach (sMonster.Drop drop in monsterSO.possibleDrop)
            {
                if (drop.prefab != null && Random.Range(0f, 100f) < drop.Chance0to100)
                {
                    GameObject dropObject = Instantiate(drop.prefab, position, Quaternion.identity);
                    WorldItem worldItem = dropObject.GetComponent<WorldItem>();
                    if (worldItem != null)
                    {
                        worldItem.count = Random.Range(drop.minCount, drop.maxCount + 1);
                    }
                }
            }
        }

        // One roll for all bags: each bag owns the next slice of 0..100 by its chance.
        if (monsterSO.possibleBags != null && monsterSO.possibleBags.Count > 0)
        {
            float diceRoll = Random.Range(0f, 100f);
            float chanceLine = 0f;
            foreach (sMonster.DropBag bag in monsterSO.possibleBags)
            {
                chanceLine += bag.Chance0to100;
                if (diceRoll < chanceLine)
                {
                    if (bag.prefab != null)
                    {
                        Instantiate(bag.prefab, position, Quaternion.identity);
                    }
                    break;
                }
            }
        }

        if (monsterSO.puddleAfterDeath != null)
        {
            PuddleSystem puddle = Instantiate(monsterSO.puddleAfterDeath, position, Quaternion.identity);
            puddle.transform.localScale = Vector3.one * monsterSO.puddleSize;
        }

        DataHolder.Instance.particleManager.Emit(position, ParticleSys.splash, particlesColor);

        // Back to the pool.
        gameObject.SetActive(false);
    }
}
