using UnityEngine;

public static class Global {	
	public static string DEFAULT_PLAYER_NAME = "Player";
	
	public static void OpenRateUsPage()
	{
		#if UNITY_EDITOR
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.examplestudio.circuroid");
		#elif UNITY_ANDROID
		Application.OpenURL ("market://details?id=com.examplestudio.circuroid");
		#endif
	}
	
	public static void OpenFBPage()
	{		
		Application.OpenURL ("https://www.facebook.com/examplestudio");
	}
	
	public static void OpenInstagramPage()
	{
		Application.OpenURL ("https://www.instagram.com/examplestudio");
	}
	
	public static void OpenTwitterPage()
	{
		Application.OpenURL ("https://twitter.com/examplestudio");
	}
}
