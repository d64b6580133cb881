/*
 * Keeps one persistent sound player, with the first AudioSource for background music and the
 * second for effects. Any later copy is destroyed during Awake, so callers always reach the first
 * through instance. The music and effect toggles write their flags into Gamemanager and can save
 * them. Each effect method returns early when effects are off, and sets the shared effect source's
 * pitch before playing its clip.
 */
using System.Collections.Generic;
using UnityEngine;

// 사운드 관리자 역할. 싱글톤으로 사용함. 신별 씬 전환시에도 지속되는 객체다.
public class SoundManager : MonoBehaviour
{
    [SerializeField]
    private AudioClip bgm, board_recurve, flip, water, failOnGround;
    public static SoundManager instance;

    private AudioSource bgmSource;
    private AudioSource effectSource;

    private void Awake()
    {
        // Keeps the first instance; a later copy is destroyed so it never plays.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        var audios = new List<AudioSource>(GetComponents<AudioSource>());
        // The roles follow component order, so the object needs at least two AudioSources.
        bgmSource = audios[0];
        effectSource = audios[1];
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        // Music starts only if the saved music flag is on.
        if (Gamemanager.instance.bgmActive == false)
        {
            return;
        }

        bgmSource.Play();
    }

    public void set_bgm_state(bool isActive, bool needSave = true)
    {
        // Disabling the source silences it; enabling it restarts playback from Play.
        bgmSource.enabled = isActive;
        Gamemanager.instance.bgmActive = isActive;

        if (isActive)
        {
            bgmSource.Play();
        }

        // Passing needSave as false updates the flag without writing saved data.
        if (needSave)
        {
            Gamemanager.instance.saveData();
        }
    }

    public void set_sfx_state(bool isActive, bool needSave = true)
    {
        effectSource.enabled = isActive;
        Gamemanager.instance.sfxActive = isActive;

        if (needSave)
        {
            Gamemanager.instance.saveData();
        }
    }

    public void play_board_recurve()
    {
        if (!Gamemanager.instance.sfxActive) return;

        // Pitch is set on every call because all effects share one source.
        effectSource.pitch = 0.9f;
        effectSource.PlayOneShot(board_recurve);
    }

    public void play_flip()
    {
        if (!Gamemanager.instance.sfxActive) return;

        effectSource.pitch = 1f;
        effectSource.PlayOneShot(flip);
    }

    public void play_water(float pitch)
    {
        if (!Gamemanager.instance.sfxActive) return;

        effectSource.pitch = pitch;
        effectSource.PlayOneShot(water);
    }

    public void play_fail_onGround()
    {
        if (!Gamemanager.instance.sfxActive) return;

        effectSource.pitch = 1.2f;
        effectSource.PlayOneShot(failOnGround);
    }
}
