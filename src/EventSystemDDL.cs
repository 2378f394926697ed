/*
 * Keeps one EventSystemDDL: when Awake finds another besides itself, this GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemDDL : MonoBehaviour {

    
    void Awake()
    {
        EventSystemDDL[] ess = FindObjectsOfType<EventSystemDDL>();
        if (ess.Length > 1)
        {
            Destroy(this.gameObject);
            return;
        }
    }
}
