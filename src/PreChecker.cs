/*
 * Keeps the map's floor collider off while anything is inside this trigger, and turns it back on
 * when the last collider leaves. Colliders are keyed by hash code, so a collider that enters twice
 * is counted once.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreChecker : MonoBehaviour
{
    private Dictionary<int, bool> colliderMap = new Dictionary<int, bool>();
    private Map map;

    private void Awake()
    {
        map = GetComponentInParent<Map>();   
    }

    private void OnTriggerEnter(Collider other)
    {
        colliderMap[other.GetHashCode()] = true;
        map.setFloorCollider(false);
    }

    private void OnTriggerExit(Collider other)
    {
        colliderMap.Remove(other.GetHashCode());

        if (colliderMap.Count == 0)
        {
            map.setFloorCollider(true);
        }
    }
}
