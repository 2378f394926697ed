/*
 * Exposes a bullet pool name and a Shoot method.
 */
using UnityEngine;

public class WeaponScript : MonoBehaviour
{
    public string poolBulletsName;

    public void Shoot()
    {
    }
}
