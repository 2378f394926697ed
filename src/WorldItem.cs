/*
 * A world pickup. When the living player's trigger touches it, it flies toward a point half a unit
 * above the player. Once closer than 0.2 units it hands itself to Player.StepOnItemInWorld.
 * Potions are refused while the player already holds the maximum of that kind. OnEnable resets the
 * flag, so a re-enabled item starts at rest.
 */
using UnityEngine;

public class WorldItem : MonoBehaviour
{
    public int count = 1;
    public WorldItemType itemType;
    public WorldItemSubType itemSubType;
    private bool isFlyToPlayer;
    private float flySpeed = 30f;

    private void OnEnable()
    {
        isFlyToPlayer = false;
    }

    private void Update()
    {
        if (isFlyToPlayer && DataHolder.Instance.player != null)
        {
            // MoveTowards moves at most flySpeed times deltaTime per frame and does not overshoot
            // the target.
            transform.position = Vector2.MoveTowards(transform.position, DataHolder.Instance.player.transform.position + Vector3.up * .5f, flySpeed * Time.deltaTime);

            if (isLessDistance(transform.position, DataHolder.Instance.player.transform.position + Vector3.up * .5f, .2f))
            {
                DataHolder.Instance.player.StepOnItemInWorld(this);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The isFlyToPlayer check stops a second trigger from restarting an item already in
        // flight.
        if (collision.CompareTag("Player") && !DataHolder.Instance.player.stats.isDead && !isFlyToPlayer)
        {
            if (itemType == WorldItemType.wi_Potion && itemSubType == WorldItemSubType.wist_HealthPotion && DataHolder.Instance.player.stats.healthPotionsCount >= DataHolder.Instance.maxHealthPotions)
            {
                return;
            }
            if (itemType == WorldItemType.wi_Potion && itemSubType == WorldItemSubType.wist_ManaPotion && DataHolder.Instance.player.stats.manaPotionsCount >= DataHolder.Instance.maxManaPotions)
            {
                return;
            }

            isFlyToPlayer = true;
        }
    }

    private bool isLessDistance(Vector2 x, Vector2 y, float distance)
    {
        // Compares squared distances to skip a square root; an offset of (0.1, 0.1) gives 0.02,
        // which is below 0.2 squared (0.04).
        return (x.x - y.x) * (x.x - y.x) + (x.y - y.y) * (x.y - y.y) < distance * distance;
    }
}
