using UnityEngine;

/// <summary>
/// Marks the prefab a dead monster leaves behind (sMonster.puddleAfterDeath).
/// </summary>
public class PuddleSystem : MonoBehaviour
{
}
