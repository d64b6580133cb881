/*
 * Sits on each ragdoll part and forwards events to the parent RagDollController. A physical
 * collision reports a failure, and a trigger from layer 10 reports this part's transform hash.
 */
using UnityEngine;

public class RagDollColliderChecker : MonoBehaviour
{
    private RagDollController ctr;

    private void Awake()
    {
        ctr = GetComponentInParent<RagDollController>();
    }

    private void OnCollisionEnter(Collision other)
    {
        ctr.childColliderEnter();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 10)
        {
            return;
        }

        ctr.childTriggerEnter(transform.GetHashCode());
    }
}
