// Stands in for Unity's Social API (UnityEngine.Social) on a device with no game service signed in: reports are logged and answered unsent.
using System;

namespace UnityEngine
{
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("[Social] ReportProgress " + achievementID + " " + progress + "%: no user signed in");
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
