// Stand-in for the ad service: records the banner and counts the interstitials shown.
public static class AdCrap
{
    public static bool initialized, bannerShown;
    public static int interstitialsShown;
    public static void init() => initialized = true;
    public static void showBanner() => bannerShown = true;
    public static void hideBanner() => bannerShown = false;
    public static bool showInterstitial() { interstitialsShown++; return true; }
    public static void reset() { initialized = bannerShown = false; interstitialsShown = 0; }
}
