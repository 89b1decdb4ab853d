/*
 * Keeps the last awakened instance in a static field and shows an interstitial on request.
 */
using FyberPlugin;
using UnityEngine;

public class ShowAds : MonoBehaviour
{
    public static ShowAds instance;

    private void Awake()
    {
        instance = this;
    }

    public void ShowInterstecialAd()
    {
        Interstitial.Show();
    }
}
