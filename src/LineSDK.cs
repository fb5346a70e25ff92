using UnityEngine;
using System;

public class LineSDK
{
    public static void sendMessage(string message)
    {
        // Escaping keeps spaces, reserved characters and non-ASCII text valid inside the URL.
        message = Uri.EscapeDataString(message);
        var url = "line://msg/text/" + message;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.openIntentByUrl(url);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var res = IOSUtils.openUrl(url);
            // A failed open is shown to the user only in debug builds.
            if (!res && Defines.Build.DEBUG_MODE)
            {
                MessagePopup.popup("can't open: " + url);
            }
        }
    }
}
