/*
 * Base for things the player interacts with; subclasses override Interact.
 */
using UnityEngine;

public class Interactable : MonoBehaviour {

    public virtual void Interact(float xShift)
    {

    }
}
