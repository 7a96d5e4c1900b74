// A stand-in for the ad plugin: it starts, but never has an ad to show (no ad fill).
public static class VungleAndroid
{
    public static void init(string appId)
    {
    }

    public static bool isVideoAvailable() => false;

    public static void playModalAd()
    {
    }

    public static void onPause()
    {
    }

    public static void onResume()
    {
    }
}
