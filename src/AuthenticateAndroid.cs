/*
 * Signs the player into Google Play Games on Android and reconciles that account with the game's
 * own user. When the user has no Google account it links one, when the IDs differ it offers an
 * account switch, and otherwise it logs in with Google Play. Authenticate keeps the caller's
 * callback in a field, and whichever branch ends the flow reports through it, including
 * LinkAccountCallback and OnCancelAccountSwitchCallback. Tokens are stored before the platform
 * sign-in and restored only when the player refuses the switch.
 */
using UnityEngine;
using System;
using System.Collections;
using GooglePlayGames.BasicApi;

using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.Client;

public class AuthenticateAndroid : AuthenticationManager {
    /// <summary>
    /// Set by each Authenticate call that passes the in-progress guard, and invoked later by the
    /// login, link and cancel paths.
    /// </summary>
    private Action<bool> callback;
    /// <summary>
    /// Static, so it outlives this component. When true and a sign-in is not forced, Authenticate
    /// asks the Android activity whether sign-in was declined. Each path that reaches the server
    /// clears it.
    /// </summary>
    public static bool checkSignInDeclined = false;

    public void OnApplicationPause(bool state) {
    }

    /// <summary>
    /// Waits 0.2 seconds, then starts a non-forced sign-in whose result is ignored.
    /// </summary>
    IEnumerator KickOffAuthenticate() {

        yield return new WaitForSeconds(0.2f);
        
        Authenticate(delegate(bool result) {
            return;
        }, false);
    }

    /// <summary>
    /// Calls IsSignInDeclined on the Unity player's current activity through JNI. The activity must
    /// define that Java method.
    /// </summary>
    bool WasSignInDeclined() {
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        return activity.Call<bool>("IsSignInDeclined");
    }

    public override void Authenticate(Action<bool> cb, bool force = false) {
        
        // A second call made while a sign-in is running is dropped, and its callback is never
        // invoked.
        if(AuthState == AuthenticationState.AUTHENTICATING) {
            // Already authenticating!
            return;
        }

        bool siDeclined = false;
        // With force set, the activity is not queried, so siDeclined stays false.
        if (!force && checkSignInDeclined && WasSignInDeclined()) {
            siDeclined = true;
        }

        callback = cb;
        SetAuthenticationState(AuthenticationState.AUTHENTICATING);
        // Saved here so that OnCancelAccountSwitchCallback can restore them if the player refuses
        // to switch accounts.
        ClientManager.Instance.SwitchAccount_StoreTokens();

        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool result) => {
            // Set on every platform result, before any server call, so a new Authenticate can
            // begin while link or login is still pending.
            SetAuthenticationState(AuthenticationState.AUTHENTICATION_COMPLETE);
            if (result) {
                if (ClientManager.Instance.User != null && ClientManager.Instance.User.Google == null) {
                    // Local user not associated with a google play account.  Try to link it.
                    checkSignInDeclined = false;
                    // The outcome reaches the caller through LinkAccountCallback, not here.
                    ClientManager.Instance.UserService.LinkGooglePlay(LinkAccountCallback);
                } else if (ClientManager.Instance.User != null && ClientManager.Instance.User.Google != null &&
                    ClientManager.Instance.User.Google.ID != Social.localUser.id) {
                    // Local user google play account does not match current gp account.  Must sign out from current gp account.
                    // Or, if they cancel they will be logged out
                    ShowSwitchAccount();

                } else {

                    // This branch covers both a null local user and a Google ID that matches the
                    // signed-in account.
                    checkSignInDeclined = false;
                    ClientManager.Instance.UserService.LoginWithGooglePlay(
                        delegate(ResponseError err, User user) {
                            AchievementsManager.Instance.LoadAchievements(
                                delegate() {
                                    ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).GetStats((GooglePlayGames.BasicApi.CommonStatusCodes rc, GooglePlayGames.BasicApi.PlayerStats stats) => {
                                    });
                                }
                            );

                            // Runs even when login returned an error; the reported result
                            // reflects err.
                            callback(err == null);
                        }, (int)User.AccountSource.GOOGLE_PLAY
                    );
                }
            } else {
                // The platform sign-in itself failed, so no server call is made.
                callback(false);
            }
        }, siDeclined);
    }

    /// <summary>
    /// Builds a two-button prompt with no close button. Actions and labels are added in the same
    /// order: Yes, then SwitchAccountCallback; No, then OnCancelAccountSwitchCallback.
    /// </summary>
    public void ShowSwitchAccount() {
        BELNEZA.Keystone.UI.Alert.Config config = new BELNEZA.Keystone.UI.Alert.Config();
        config.Title = LocalizationManager.Instance.Localize("ID_GLOBAL_GOOGLE_PLAY");
        config.Message = LocalizationManager.Instance.Localize("ID_GLOBAL_GOOGLE_PLAY_SWITCH_ACCOUNT");
        config.ShowClose = false;
        config.WindowActions = new System.Collections.Generic.List<Action>();
        config.WindowActions.Add(SwitchAccountCallback);
        config.WindowActions.Add(OnCancelAccountSwitchCallback);
        config.ButtonInfo = new System.Collections.Generic.List<string>();
        config.ButtonInfo.Add(LocalizationManager.Instance.Localize("ID_GLOBAL_YES"));
        config.ButtonInfo.Add(LocalizationManager.Instance.Localize("ID_GLOBAL_NO"));
        BELNEZA.Keystone.UI.Alert.Show(config);
    }

    /// <summary>
    /// Logs in with the currently signed-in Google account and switches the client to the resulting
    /// user. Neither branch invokes the stored callback.
    /// </summary>
    void SwitchAccountCallback() {
        ClientManager.Instance.UserService.LoginWithGooglePlay(
            delegate(ResponseError err, User user) {
                if (err == null) {
                    checkSignInDeclined = false;
                    ClientManager.Instance.SwitchAccount();
                } else {
                    ClientErrorManager.HandleError("Unable to switch account");
                }
            }, (int)User.AccountSource.GOOGLE_PLAY
        );
    }

    /// <summary>
    /// A CONFLICT status becomes the switch prompt, so the caller's result waits on the player's
    /// choice. Any other error is reported as fatal and yields false. On success, stats and account
    /// listeners are notified before true is reported.
    /// </summary>
    void LinkAccountCallback(ResponseError err) {
        if (err != null) {
            if (err.statusCode == ClientErrorCodes.CONFLICT) {
                ShowSwitchAccount();
            } else {
                ClientErrorManager.HandleFatalError(err.message);
                callback(false);
            }
        } else {
            GameEventsManager.Instance.BroadcastMessage("USER_STATS_UPDATED");
            GameEventsManager.Instance.BroadcastMessage("ACCOUNT_UPDATED");
            callback(true);
        }
    }

    /// <summary>
    /// Acts only once an Authenticate has stored a callback. It puts back the tokens saved before
    /// sign-in, signs out of Play Games, refreshes listeners and reports false.
    /// </summary>
    public void OnCancelAccountSwitchCallback() {
        if (callback != null) {
            ClientManager.Instance.SwitchAccount_RestoreTokens();
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			GameEventsManager.Instance.BroadcastMessage("USER_STATS_UPDATED");
			GameEventsManager.Instance.BroadcastMessage("ACCOUNT_UPDATED");
            callback(false);
        }
    }
}
