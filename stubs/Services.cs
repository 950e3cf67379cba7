// Stand-ins for the outside services that the game calls: the Admob ad plugin, the cross-promotion
// ads (IAS_Manager) and analytics (GoogleAnalytics). No network is used: a load is answered at
// once, and each shown ad, click or event prints a line of its own.
using System;
using UnityEngine;

public class AdmobAd
{
    public enum BannerAdType { SMART_BANNER }

    public enum AdLayout { Bottom }

    private static readonly AdmobAd instance = new AdmobAd();
    private bool _interstitialLoaded;

    public static AdmobAd Instance() => instance;

    public void Init(string bannerId, string interstitialId)
    {
    }

    public void LoadInterstitialAd(bool isTest)
    {
        _interstitialLoaded = true;
        AdmobAdAgent.OnReceiveAdInterstitial?.Invoke();
    }

    public void LoadBannerAd(BannerAdType type, AdLayout layout, bool isTest)
    {
    }

    /// <summary>Shows the loaded interstitial, once.</summary>
    public void ShowInterstitialAd()
    {
        if (_interstitialLoaded)
            Console.WriteLine("ad: interstitial");
        _interstitialLoaded = false;
    }

    public void RefreshBannerAd()
    {
    }

    public void ShowBannerAd() => Console.WriteLine("ad: banner shown");

    public void HideBannerAd() => Console.WriteLine("ad: banner hidden");
}

public static class AdmobAdAgent
{
    public static Action OnReceiveAdInterstitial;
    public static Action<string> OnFailedToReceiveAdInterstitial;
}

public class IAS_Manager
{
    public static IAS_Manager Instance { get; } = new IAS_Manager();

    public bool Main_IASReady = true;
    public bool Backscreen_IASReady = true;

    public Logger IAS_Log { get; } = new Logger();

    public string BundleID => Application.bundleIdentifier;

    public Texture GetAdTexture(int id, bool backscreen) => new Texture { name = (backscreen ? "backscreen " : "main ") + id };

    public string GetAdURL(int id, bool backscreen) =>
        "https://play.google.com/store/apps/details?id=com.example.promo." + (backscreen ? "backscreen" : "main") + id;

    public void ResetMainBanners()
    {
    }

    public class Logger
    {
        public void LogEvent(string category, string action, string label, int value) =>
            Debug.Log("ias: " + category + " / " + action + " / " + label + " / " + value);
    }
}

public class GoogleAnalytics
{
    public static GoogleAnalytics Instance { get; } = new GoogleAnalytics();

    public void LogEvent(string category, string action) => Console.WriteLine("analytics: " + category + " / " + action);
}
