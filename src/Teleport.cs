/*
 * Moves the player to the linked teleport's position; the trip is one-way unless the other
 * teleport links back.
 */
using UnityEngine;

public class Teleport : Interactable {

    public Teleport secondTeleport;
    

    public override void Interact(float xShift)
    {
        if (secondTeleport != null)
        {
            DataHolder.Instance.player.transform.position = secondTeleport.transform.position;
        }
    }
}
