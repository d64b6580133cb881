using UnityEngine;

/// <summary>
/// One piece of a splash, thrown by WaterParticle.
/// </summary>
public class WaterCube : MonoBehaviour
{
    private Rigidbody cubeRigidbody;

    private void Awake()
    {
        cubeRigidbody = GetComponent<Rigidbody>();
    }

    public void explosion(Vector3 position, float force, float radius)
    {
        // Lifted a little so the cubes fly up out of the water.
        cubeRigidbody.AddExplosionForce(force, position, radius, 1f, ForceMode.Impulse);
    }
}
