// Stand-in for IntegrationManager, the game's ad and analytics service (interstitials, rewarded
// videos, analytics events): no ad network is reached here. Each call prints one line that says what
// would go out. The "remove_ads" purchase is not sold here: nothing sets it, and it stays unpaid.
using UnityEngine;

public class IntegrationManager : MonoBehaviour
{
    public static IntegrationManager Instance;

    void Awake()
    {
        Instance = this;
    }

    public void GameCompletePanel()
    {
        print("[ad] interstitial on the level complete panel");
    }

    public void GamePausePanel()
    {
        print("[ad] interstitial on the pause panel");
    }

    public void GameFailPanel()
    {
        print("[ad] interstitial on the level failed panel");
    }

    public void ReplayButton()
    {
        print("[ad] interstitial on replay");
    }

    public void ShowAdmobInterstetials()
    {
        print("[ad] AdMob interstitial");
    }

    public void ShowChartBoost_RewardedVideo()
    {
        print("[ad] Chartboost rewarded video");
    }

    public void UpdateAnalytics(string Event)
    {
        print("[analytics] " + Event);
    }
}
