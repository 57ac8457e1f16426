/*
 * Logs in to Facebook with read permissions for public_profile, email and user_friends, and logs
 * the result. The callback checks FB.IsLoggedIn, not the result object, and logs the user id and
 * each granted permission. Otherwise it logs that the login was cancelled.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookPromptController : DialogController
{
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
    }

    public void FBLogin()
    {
        List<string> permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("email");
        permissions.Add("user_friends");
        Facebook.Unity.FB.LogInWithReadPermissions(permissions, AuthCallback);
    }

    private void AuthCallback(Facebook.Unity.ILoginResult result)
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            Facebook.Unity.AccessToken aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            // Print current access token's User ID
            Logger.Log("FB User ID Token: " + aToken.UserId);
            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions)
            {
                Logger.Log("Facebook permission: " + perm, 1);
            }
        }
        else
        {
            Logger.Log("User cancelled facebook login");
        }
    }
}
