using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for a store rating; both buttons close the popup.
/// </summary>
public class RateUsUI : MonoBehaviour {
    Button rateBtn, laterBtn;

    void Awake() {
        rateBtn = transform.Find("Rate").GetComponent<Button>();
        laterBtn = transform.Find("Later").GetComponent<Button>();
    }

    void Start() {
        rateBtn.onClick.AddListener(() => {
            Application.OpenURL("market://details?id=" + Application.identifier);
            gameObject.SetActive(false);
        });
        laterBtn.onClick.AddListener(() => gameObject.SetActive(false));
    }
}
