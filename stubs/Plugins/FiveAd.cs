// Stand-in for the Five ad SDK (FiveAd, FiveAdConfig, FiveAdInterstitial, FiveAdListener ...): once the SDK
// is initialised an ad loads at once, and Show plays it to the end and closes it, raising the listener's
// start, view-through and close callbacks in that order.
using System.Collections.Generic;
using UnityEngine;

public enum FiveAdFormat { Interstitial }
public enum FiveAdState { NOT_LOADED, LOADING, PLAY_READY, LOAD_FAILED }
public enum FiveAdErrorCode { INVALID_STATE }

public class FiveAdConfig
{
    public string appId;
    public List<FiveAdFormat> formats = new List<FiveAdFormat>();
    public bool isTest;
    public FiveAdConfig(string appId) { this.appId = appId; }
}

public static class FiveAd
{
    public static FiveAdConfig config;
    public static bool loadingEnabled, soundEnabled;
    public static void Initialize(FiveAdConfig c, GameObject listener) => config = c;
    public static void EnableLoading(bool on) => loadingEnabled = on;
    public static void EnableSound(bool on) => soundEnabled = on;
}

public interface FiveAdInterface { string GetSlotId(); }

public interface FiveAdListener
{
    void OnFiveAdLoad(FiveAdInterface f);
    void OnFiveAdError(FiveAdInterface f, FiveAdErrorCode errorCode);
    void OnFiveAdStart(FiveAdInterface f);
    void OnFiveAdViewThrough(FiveAdInterface f);
    void OnFiveAdClose(FiveAdInterface f);
}

public class FiveAdInterstitial : FiveAdInterface
{
    readonly string slotId;
    FiveAdListener listener;
    FiveAdState state;

    public FiveAdInterstitial(string slotId) { this.slotId = slotId; }
    public string GetSlotId() => slotId;
    public FiveAdState GetState() => state;
    public void SetListener(FiveAdListener l) => listener = l;

    public void LoadAd()
    {
        state = FiveAd.config != null ? FiveAdState.PLAY_READY : FiveAdState.LOAD_FAILED;
        if (state == FiveAdState.PLAY_READY) listener?.OnFiveAdLoad(this);
        else listener?.OnFiveAdError(this, FiveAdErrorCode.INVALID_STATE);
    }

    public bool Show()
    {
        if (state != FiveAdState.PLAY_READY) return false;
        listener?.OnFiveAdStart(this);
        listener?.OnFiveAdViewThrough(this);
        listener?.OnFiveAdClose(this);
        return true;
    }
}
