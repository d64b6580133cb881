/*
 * Plays a splash sound and spawns a water particle effect the first time a collider enters this
 * trigger while the player is entering the water or failing. It re-arms each time the object is
 * enabled.
 */
using UnityEngine;

public class WaterEnterChecker : MonoBehaviour {
    Player player;
    bool playable = true;

    void OnEnable() {
        playable = true;
    }

    public void OnTriggerEnter(Collider other) {
        if(!playable) {
            return;
        }

        if(player == null) {
            player = Gamemanager.instance.ActivePlayer;
        }

        Vector3 position = other.transform.position;

        // Other player states are ignored and leave the checker armed.
        if(player.playerState == AppConst.PLAYER_STATE.ENTER) {
            playOnce(position, player.EnterAccuracy);
        } else if(player.playerState == AppConst.PLAYER_STATE.FAIL) {
            playOnce(position, 5f);
        }
    }

    private void playOnce(Vector3 position, float size) {
        playable = false;
        // The sound argument is size / 5 clamped to 0.9–2. Size 7.5 gives 1.5, size 2 gives 0.9,
        // and the fixed fail size of 5 gives 1.
        SoundManager.instance.play_water(Mathf.Clamp(size / 5f, 0.9f, 2f));

        GameObject waterParticle = Instantiate(Gamemanager.instance.waterParticlePrefab);
        waterParticle.transform.position = position;
        waterParticle.GetComponent<WaterParticle>().play(size);
    }
}
