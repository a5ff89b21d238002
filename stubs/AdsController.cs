// Stand-in for the ad service: no ad is shown, a line says where an interstitial would be.
using UnityEngine;

public class AdsController
{
    public static AdsController Instance { get; } = new AdsController();

    public void ShowInterstitial()
    {
        Debug.Log("an interstitial ad would show here");
    }
}
