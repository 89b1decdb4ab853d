// Stand-in for the Fyber ad SDK: the ad service is not rebuilt and no network is reached. Showing
// an interstitial logs one line to standard error and counts it, so a run can read how many were
// shown.
using System;

namespace FyberPlugin
{
    public static class Interstitial
    {
        public static int shown;

        public static void Show()
        {
            shown++;
            Console.Error.WriteLine("Fyber: interstitial shown (" + shown + ")");
        }
    }
}
