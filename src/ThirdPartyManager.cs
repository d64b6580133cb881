using System;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Talks to the outside services: analytics events, ads and the leaderboard.
/// </summary>
public class ThirdPartyManager : MonoBehaviour
{
    [HideInInspector]
    public static ThirdPartyManager instance;

    [HideInInspector]
    public DateTime noAdsEndTime = DateTime.MinValue;

    public bool IsNoAds { get { return isNoAds; } set { isNoAds = value; } }
    public bool IsInstantAds { get { return isInstantAds; } set { isInstantAds = value; } }

    private bool isNoAds = false;
    private bool isInstantAds = false;
    private int resultCount = 0;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// The enum member's name is the event name.
    /// </summary>
    public void sendFBLog(AppConst.FB_EVENTS fbEvent)
    {
        FB.LogAppEvent(fbEvent.ToString());
    }

    /// <summary>
    /// Every INTERSTITIAL_COUNT-th result shows an interstitial, unless ads are bought off or a
    /// no-ads period has not ended yet.
    /// </summary>
    public void countInterstitial()
    {
        resultCount++;

        if (resultCount % AppConst.CONST.INTERSTITIAL_COUNT != 0)
        {
            return;
        }

        if (IsNoAds || DateTime.Now < noAdsEndTime)
        {
            return;
        }

        AdManager.Instance.ShowInterstitial();
        sendFBLog(AppConst.FB_EVENTS.IS_Show);
    }

    public void reportScore(long score)
    {
        Social.ReportScore(score, GPGSIds.leaderboard_world_ranking, success => { });
    }

    /// <summary>
    /// Plays a rewarded video behind the loading screen; only a rewarded one replays the stage.
    /// </summary>
    public void showOneMoreChance()
    {
        UIManager.instance.loadingUI.gameObject.SetActive(true);

        AdManager.Instance.ShowVideo(rewarded =>
        {
            UIManager.instance.loadingUI.gameObject.SetActive(false);

            if (rewarded)
            {
                sendFBLog(AppConst.FB_EVENTS.RV_Onemore);
                Gamemanager.instance.oneMoreChance();
            }

            AdManager.Instance.RoadVideo();
        });
    }
}
