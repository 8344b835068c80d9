// Stand-in for the Tapdaq ads SDK (Tapdaq): an ad service, not rebuilt. On a frame after a handler
// subscribes it says an interstitial is ready; ShowInterstitial prints what the player would see.
using System;
using UnityEngine;

public static class Tapdaq
{
    static Action<string> ready;

    public static event Action<string> hasInterstitialsAvailableForOrientation
    {
        add
        {
            ready += value;
            Engine.Later(() => ready?.Invoke("portrait"));
        }
        remove => ready -= value;
    }

    public static void ShowInterstitial() => Console.WriteLine("Tapdaq: interstitial shown");

    internal static void Reset() => ready = null;
}
