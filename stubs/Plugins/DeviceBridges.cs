// Stand-ins for the native device bridges (iOS, Android, the iOS sound player): no device here, so the
// iOS calls do nothing, the Android sharing calls are printed through StandInHost.Output and Android
// speech recognition waits for StandInHost.Say.
using UnityEngine;

public static class IOSUtils
{
	public static float getOSVer() { return 0f; }
	public static bool openUrl(string url) { return false; }
	public static void sendSms(string message) { }
	public static void sendEmail(string subject, string body) { }
	public static void releaseOpenEars() { }
	public static void startSpeechToText(string objectName, string onResponse, string onUpdate, string onError) { }
	public static void startSpeechToText_oe(string objectName, string onResponse, string onUpdate) { }
	public static void stopSpeech() { }
	public static void stopSpeech_oe() { }
	public static void cancelSpeech() { }
}

public static class AndroidUtils
{
	public static bool isSilentMode() { return false; }

	public static void startSpeechToText(string prompt, string objectName, string method)
	{
		StandInHost.Output("Speech prompt: " + prompt);
		StandInHost.RequestSpeech(objectName, method);
	}

	public static void sendSms(string message)
	{
		StandInHost.Output("SMS: " + message);
	}

	public static void sendEmail(string title, string subject, string body)
	{
		StandInHost.Output(string.Format("E-mail ({0}): {1}\n{2}", title, subject, body));
	}

	public static void openIntentByUrl(string url)
	{
		StandInHost.Output("Intent: " + url);
	}
}

public static class PlatformSoundPlay
{
	// Returns the clip length; nothing plays here.
	public static float play(string path, float rate) { return 0f; }
	public static void pause() { }
	public static void resume() { }
	public static bool isPlaying() { return false; }
}
