// Stand-in for the ad service: it keeps what it showed. A rewarded video rewards only when one
// was loaded, and a shown video must be loaded again.
using System;
using System.Collections.Generic;

public class AdManager
{
    static AdManager instance;
    public static AdManager Instance => instance ?? (instance = new AdManager());

    public readonly List<string> shown = new List<string>();
    bool videoLoaded;

    public void RoadVideo() => videoLoaded = true;

    public void ShowVideo(Action<bool> onClosed)
    {
        bool rewarded = videoLoaded;
        videoLoaded = false;
        shown.Add(rewarded ? "rewarded video" : "no video loaded");
        onClosed(rewarded);
    }

    public void ShowInterstitial() => shown.Add("interstitial");

    internal static void reset() => instance = null;
}
