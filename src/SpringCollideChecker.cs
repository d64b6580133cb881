/*
 * Marks this board segment as in contact on its parent SpringBoard while a layer 8 collider
 * overlaps it. Entry adds the segment and exit removes it, and all other layers are ignored.
 */
using UnityEngine;

public class SpringCollideChecker : MonoBehaviour
{
    private SpringBoard springBoard;

    private void Awake()
    {
        springBoard = transform.GetComponentInParent<SpringBoard>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 8)
        {
            return;
        }

        springBoard.addBoardPart(transform);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != 8)
        {
            return;
        }

        springBoard.removeBoardPart(transform);
    }
}
