// Stand-in for the AdMob Android plug-in (AdMobAndroid): shows no ads, it prints the banner's state.
public static class AdMobAndroid {
	public static void hideBanner(bool shouldHide) {
		System.Console.WriteLine(shouldHide ? "[ad] banner hidden" : "[ad] banner shown");
	}
}
