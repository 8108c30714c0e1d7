// Stand-in for the maker's ads, billing, GDPR and analytics SDK (DalmevanSauce). Not the SDK: a
// plain stand-in that records every call for the host to print and answers plainly. As a billing
// stand-in it answers unpaid: IsPremium stays false and a purchase fails.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public interface IPurchaseDelegate
{
    void OnInitializeSuccess();
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}

public static class DalmevanSauce
{
    /// <summary>Every call, in order, for the host to print.</summary>
    public static readonly List<string> Calls = new List<string>();
    /// <summary>The rewarded video's answer: watched through unless a test sets false.</summary>
    public static bool RewardedVideoWatched = true;
    /// <summary>The GDPR check's answer: applies unless a test sets false.</summary>
    public static bool GdprApplies = true;
    static readonly List<IPurchaseDelegate> s_Delegates = new List<IPurchaseDelegate>();

    public static bool IsPremium() => false;

    /// <summary>Recorded only: no call of the game's makes the stand-in premium.</summary>
    public static void EnablePremium() => Calls.Add("EnablePremium");
    public static void HideBanner() => Calls.Add("HideBanner");
    public static void ShowCrossPromo(Action onShown = null, Action onClosed = null) => Calls.Add("ShowCrossPromo");
    public static void HideCrossPromo() => Calls.Add("HideCrossPromo");
    public static void OnGameStarted() => Calls.Add("OnGameStarted");
    public static void OnGameFinished(bool cleared, float score) => Calls.Add($"OnGameFinished({cleared}, {score})");
    public static void TrackCustomEvent(string name, Dictionary<string, object> param) =>
        Calls.Add($"TrackCustomEvent({name}, {string.Join(", ", param)})");
    public static void ShowGDPRSettings() => Calls.Add("ShowGDPRSettings");

    /// <summary>Restores nothing.</summary>
    public static void RestorePurchases() => Calls.Add("RestorePurchases");

    public static void RequestGdprApplicability(Action<bool> callback)
    {
        Calls.Add("RequestGdprApplicability");
        callback(GdprApplies);
    }

    /// <summary>The ad closes at once and the callback follows.</summary>
    public static void ShowInterstitial(Action onClosed)
    {
        Calls.Add("ShowInterstitial");
        onClosed?.Invoke();
    }

    public static void ShowRewardedVideo(Action<bool> onFinished)
    {
        Calls.Add("ShowRewardedVideo");
        onFinished?.Invoke(RewardedVideoWatched);
    }

    /// <summary>Unpaid: every registered delegate hears that the purchase failed.</summary>
    public static void PurchaseProduct(string productId)
    {
        Calls.Add($"PurchaseProduct({productId})");
        foreach (var d in s_Delegates.ToArray()) d.OnPurchaseFailure(productId, PurchaseFailureReason.PaymentDeclined);
    }

    public static void RegisterPurchaseDelegate(IPurchaseDelegate d) { if (!s_Delegates.Contains(d)) s_Delegates.Add(d); }
    public static void UnregisterPurchaseDelegate(IPurchaseDelegate d) => s_Delegates.Remove(d);

    /// <summary>Forgets calls, delegates and answers (between tests).</summary>
    public static void Reset()
    {
        Calls.Clear();
        s_Delegates.Clear();
        RewardedVideoWatched = true;
        GdprApplies = true;
    }
}
