using UnityEngine;
using UnityEngine.UI;
using AppConst;

/// <summary>
/// Shown before a retried or next stage; its start button begins the dive.
/// </summary>
public class ReadyUI : MonoBehaviour {
    Button startBtn;

    void Awake() {
        startBtn = transform.Find("Start").GetComponent<Button>();
    }

    void Start() {
        startBtn.onClick.AddListener(() => Gamemanager.instance.setGameState(GAME_STATE.INGAME));
    }

    public void drawUI() {
        gameObject.SetActive(true);
    }
}
