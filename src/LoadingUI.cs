using UnityEngine;

/// <summary>
/// Covers the screen while a video loads; UIManager and ThirdPartyManager show and hide it.
/// </summary>
public class LoadingUI : MonoBehaviour {
}
