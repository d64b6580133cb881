/*
 * Scatters the child water cubes and makes each one explode from this object's position, with
 * force and radius scaled by accuracy. The effect destroys itself after five seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterParticle : MonoBehaviour {
    List<WaterCube> waterCubes;
    float randLimit = 0.8f;
    void Awake() {
        waterCubes = new List<WaterCube>(transform.GetComponentsInChildren<WaterCube>());
    }

    public void play(float accuracy) {

        accuracy = Mathf.Clamp(accuracy, 1f, 10f);
        // After clamping to 1–10, force runs from 11 at accuracy 1 down to 10.1 at 10. Radius runs
        // from 4.0 at 1 down to 0.1 at 10.
        float force = 1f / accuracy + 10;
        float radius = (39.9f - (accuracy * 3.9f)) / 9f;
    
        waterCubes.ForEach(wc => {
            float randX = Random.Range(-randLimit, randLimit);
            float randZ = Random.Range(-randLimit, randLimit);

            wc.transform.localPosition = new Vector3(randX, 0, randZ);

            wc.explosion(transform.position, force, radius);
        });

        SomeUtils.timer(this, 5f, () => {
            Destroy(gameObject);
        });
    }
}
