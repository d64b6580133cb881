using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player that league mode is open.
/// </summary>
public class PlayLeaguePopupUI : MonoBehaviour {
    Button closeBtn;

    void Awake() {
        closeBtn = transform.Find("Close").GetComponent<Button>();
    }

    void Start() {
        closeBtn.onClick.AddListener(() => gameObject.SetActive(false));
    }
}
