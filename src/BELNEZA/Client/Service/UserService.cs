/*
 * Wraps the game's user HTTP endpoints. Each public method builds a request body, sends it through
 * the shared client at ClientManager.Instance.Client, and hands the caller's callback either the
 * error or the unwrapped payload. A few calls also change shared state on success: SetNickname
 * writes the nickname onto ClientManager.Instance.User, and the two Link methods call
 * UpgradeUserAccount. The Google Play methods first fetch a server auth code through
 * UpdateGoogleToken and only then contact the server. LoginOrRegister chains Login and Register.
 */
namespace BELNEZA.Client.Service
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using OZ;
	using BELNEZA.Client;
	using BELNEZA.Client.Model;
	using UnityEngine.SocialPlatforms;
	using GooglePlayGames.BasicApi;
	using GooglePlayGames;

	/// <summary>
	/// Holds no fields, so any instance behaves the same; all state it reads or writes lives on
	/// ClientManager.Instance and AnalyticsManager.Instance.
	/// </summary>
	public class UserService
	{
		public UserService ()
		{
		}
			
		/// <summary>
		/// The credentials go out as a User body on a request marked Background. On success the
		/// caller gets res.result, and on error a null User.
		/// </summary>
		public void Login(string user, string password, Action<ResponseError, User> callback)
		{
			var request = new User (user, password);

			ClientManager.Instance.Client.At ("/user/login")
				.Body (request)
				.Background ()
				.Post<OZResponseWrapper<User>> (delegate (ResponseError err, OZResponseWrapper<User> res) {
				if (err != null) {
					callback (err, null);
					return;
				}

				callback (err, res.result);
			});
		}

		/// <summary>
		/// The guest token is sent twice, once as the belneza-guest-token header and once inside
		/// the User body.
		/// </summary>
		public void LoginWithGuestToken (string accessToken, Action<ResponseError, User> callback)
		{
			var request = new User (accessToken);

			ClientManager.Instance.Client.At ("/user/login/guest")
				.Header ("belneza-guest-token", accessToken)
				.Body (request)
				.Post<OZResponseWrapper<User>> (delegate (ResponseError err, OZResponseWrapper<User> res) {
				if (err != null) {
					callback (err, null);
					return;
				}

				callback (err, res.result);
			});
		}

		public void LoginWithAccessToken(string accessToken, Action<ResponseError, User> callback){
			
			var request = new User(accessToken);

			ClientManager.Instance.Client.At("/user/login/token")
				.Background()
				.Body(request)
				.Post<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					// Unlike Login, the success payload here is read from res.user rather than
					// res.result.
					callback(err, res.user);
				});
		}

		/// <summary>
		/// Creates a server-side guest from User.GuestUser() and hands back only the issued token
		/// string, not a User.
		/// </summary>
		public void CreateGuestAccount (Action<ResponseError, string> callback)
		{
			var request = User.GuestUser();

			ClientManager.Instance.Client.At("/user/guest")
				.Body(request)
				.Post<OZResponseWrapper<GuestTokenResponse>>(delegate(ResponseError err, OZResponseWrapper<GuestTokenResponse> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(null, res.result.token);
				});
		}

		/// <summary>
		/// The server's User reply is discarded, so the caller learns only whether the connect
		/// succeeded.
		/// </summary>
		public void ConnectFacebookAccount(string token, Action<ResponseError> callback) {
			var request = new Dictionary<string, object>();
			request["token"] = token;

			ClientManager.Instance.Client.At("/user/connect/facebook")
				.Body(request)
				.Post<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
					if(err != null) {
						callback(err);
						return;
					}

					callback(null);
				});
		}

		public string SuggestNickname() {
			if (ClientManager.Instance.User.Guest) {
				return "guest-" + RandomKey(5);
			} else if (ClientManager.Instance.User.Email != null) {
				var email = ClientManager.Instance.User.Email;
				return email.Substring(0, email.IndexOf("@"));
			} else {
				return RandomKey(10);
			}
		}

		public void SetNickname(string nickname, Action<ResponseError> callback) {
			var request = new Dictionary<string, object>();
			request["nickname"] = nickname;

			ClientManager.Instance.Client.At("/user/set-nickname")
				.Body(request)
				.Post<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
					if(err != null) {
						callback(err);
						return;
					}

					// Stores the nickname the server returned, not the one requested, and reports
					// analytics only after that, so the event carries the stored value.
					ClientManager.Instance.User.Nickname = res.result.Nickname;
					AnalyticsManager.Instance.ReportUserEvent (ClientManager.Instance.User.Nickname);
					callback(null);
				});
		}

		public void LoginWithFacebook(string accessToken, Action<ResponseError, User> callback)
		{
			// Create a new user with the given credentials
			var request = User.FacebookLogin(accessToken);

			ClientManager.Instance.Client.At("/user/login/facebook")
				.Body(request)
				.Post<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(err, res.user);
				});
		}

		/// <summary>
		/// Builds the body from the Game Center identity fields via User.GameCenterLogin and
		/// returns res.result on success.
		/// </summary>
		public void LoginWithGameCenter(GameCenterInfo gameCenterInfo, Action<ResponseError, User> callback)
		{
			var request = User.GameCenterLogin(gameCenterInfo);

			ClientManager.Instance.Client.At("/user/login/gamecenter")
				.Body(request)
				.Post<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(err, res.result);
				});
		}

		/// <summary>
		/// A plain GET with no body; the server's current User is returned on success.
		/// </summary>
		public void CheckDailyRewards(Action<ResponseError, User> callback) {
			ClientManager.Instance.Client.At("/user/checkDailyRewards")
				.Get<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(null, res.result);
				});
		}

		public void SearchUser(SearchUserQuery query, Action<ResponseError, SearchUserResponse> callback) {
			ClientManager.Instance.Client.At("/user/search")
				.Body(query)
				.Post<OZResponseWrapper<SearchUserResponse>>(delegate(ResponseError err, OZResponseWrapper<SearchUserResponse> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(null, res.result);
				});
		}

		/// <summary>
		/// Looks up another player by nickname; the reply bundles user, stats, PvP totals, cards,
		/// deck and favourite card (see UserProfileResponse).
		/// </summary>
		public void GetUserProfile(string nickname, Action<ResponseError, UserProfileResponse> callback) {
			var request = new Dictionary<string, string>();
			request["nickname"] = nickname;

			ClientManager.Instance.Client.At("/user/loadout")
				.Body(request)
				.Post<OZResponseWrapper<UserProfileResponse>>(delegate(ResponseError err, OZResponseWrapper<UserProfileResponse> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(null, res.result);
				});
		}

		/// <summary>
		/// Only success or failure comes back; the BaseResponseWrapper body is not read.
		/// </summary>
		public void GetUserStat(Action<ResponseError> callback) {
			ClientManager.Instance.Client.At("/user/stat")
				.Get<BaseResponseWrapper>(delegate(ResponseError err, BaseResponseWrapper res) {
					if(err != null) {
						callback(err);
						return;
					}

					callback(null);
				});
		}

		/// <summary>
		/// Gets a Play Games server auth code and reports it as (failed, token), so callers branch
		/// on the bool before using the token.
		/// </summary>
		private void UpdateGoogleToken(Action<bool, string> callback) {
			PlayGamesPlatform.Instance.GetServerAuthCode((CommonStatusCodes code, string token) => {
				// Result handling is queued through MainThreadManager instead of running directly
				// inside the Play Games callback.
				MainThreadManager.Instance.QueueEvent(delegate() {
				if (code != CommonStatusCodes.Success) {
					// Each failed auth-code fetch raises a fatal error through ClientErrorManager
					// before the caller receives (true, empty string).
					ClientErrorManager.HandleFatalError ("ID_ERROR_COULD_NOT_SIGN_IN_GOOGLE_PLAY");
					callback(true, string.Empty);
					return;
				}

				callback (false, token);
				});
			});
		}

		public void LoginWithGooglePlay(Action<ResponseError, User> callback, int attempt = 0)
		{
			// attempt starts at 0 and each failure recurses with attempt + 1, so calls 0 to 3 do
			// real work and the call with attempt 4 ends in TimedOut: four tries at most.
			if(attempt > 3) {
				callback(ResponseError.TimedOut(), null);
				return;
			}

			UpdateGoogleToken((bool _err, string token) => {
				if(_err) {
					LoginWithGooglePlay(callback, attempt + 1);
					return;
				}
			
				// Social.localUser.userName is sent with the token as the player's display name.
				var request = User.GooglePlayLogin(token, Social.localUser.userName);

				ClientManager.Instance.Client.At("/user/login/play")
					.Body(request)
					.MaxAttempts(1)
					.Timeout(20)
					.Background()
					.Post<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
						if(err != null) {
							// Any server error restarts the whole flow, token fetch included,
							// rather than returning the error to the caller.
							LoginWithGooglePlay(callback, attempt + 1);
							return;
						}

						callback(err, res.result);
					});
				});
		}

		public void LinkGooglePlay(Action<ResponseError> callback)
		{
			UpdateGoogleToken((bool _err, string token) => {
				// Unlike LoginWithGooglePlay, a token failure here is not retried and is reported
				// as an Aborted error.
				if(_err) {
					callback(ResponseError.Aborted());
					return;
				}

				var request = new Dictionary<string, string>();
				request["_gpToken"] = token;
				request["name"] = Social.localUser.userName;

				ClientManager.Instance.Client.At("/user/link/google")
					.Body(request)
					.Post<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
						if(err != null) {
							callback(err);
							return;
						}
					
						// The account is upgraded locally only after the server confirms the link.
						ClientManager.Instance.UpgradeUserAccount();
						callback(null);
					});
				});
		}

		public void LinkGameCenter(GameCenterInfo gcInfo, Action<ResponseError> callback)
		{
			var request = new Dictionary<string, object>();
			// The whole GameCenterInfo object goes under the _gcInfo key, so its field names
			// travel as they are.
			request["_gcInfo"] = gcInfo;

			ClientManager.Instance.Client.At("/user/link/gamecenter")
				.Body(request)
				.Post<OZResponseWrapper<User>>(delegate(ResponseError err, OZResponseWrapper<User> res) {
					if(err != null) {
						callback(err);
						return;
					}

					ClientManager.Instance.UpgradeUserAccount();
					callback(null);
				});
		}

		/// <summary>
		/// Same body shape as Login, a User built from the credentials, but posted to
		/// /user/register, with the payload read from res.user.
		/// </summary>
		public void Register(string user, string password, Action<ResponseError, User> callback)
		{
			var request = new User (user, password);

			ClientManager.Instance.Client.At ("/user/register")
				.Body (request)
				.Post<OZResponseWrapper<User>> (delegate(ResponseError err, OZResponseWrapper<User> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(err, res.user);
				});
		}

		/// <summary>
		/// Login is tried first, and a successful login goes straight to the callback; Register is
		/// attempted only when that login returns an error.
		/// </summary>
		public void LoginOrRegister(string user, string password, Action<ResponseError, User> callback) {
			this.Login (user, password, delegate (ResponseError err, User _user) {
				if (err != null) {
					this.Register (user, password, delegate(ResponseError _err, User __user) {
						if (err != null) {
							this.Login(user, password, callback);
							return;
						}
						callback(_err, __user);
					});
					return;
				}
				callback (err, _user);

			});
		}

		/// <summary>
		/// Sends the device config as the body of a GET and returns the server's RenderProfile.
		/// </summary>
		public void GetServerProfile(DeviceConfig dc, Action<ResponseError, RenderProfile> callback) {
			ClientManager.Instance.Client.At ("/user/getDeviceProfile")
				.Body (dc)
				.Get<OZResponseWrapper<RenderProfile>> (delegate(ResponseError err, OZResponseWrapper<RenderProfile> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(err, res.result);
				});
		}

		/// <summary>
		/// Fire-and-forget: the reply and any error are ignored, and the caller gets no result.
		/// </summary>
		public void SetUserAttribution(string attribution) {
			Dictionary<string, object> req = new Dictionary<string, object> ();
			req ["attribution"] = attribution;

			ClientManager.Instance.Client.At ("/user/attribution")
				.Body (req)
				.Post<OZResponseWrapper<bool>> (delegate(ResponseError err, OZResponseWrapper<bool> res) {
				});
		}

		public void SetupPushNotifications(Action<ResponseError> callback) {
			var pushToken = ClientManager.Instance.DeviceToken();
			// Without a device push token no request is made and the callback gets an Aborted
			// error at once.
			if (string.IsNullOrEmpty(pushToken)) {
				callback (ResponseError.Aborted ());
				return;
			}

			var req = new Dictionary<string, string> ();
			req ["push_token"] = pushToken;

			ClientManager.Instance.Client.At ("/user/set-push")
				.Background()
				.Body(req)
				.Post<BaseResponseWrapper> (delegate(ResponseError err, BaseResponseWrapper res) {
					// err is passed through as is, so null means success.
					callback(err);
				});
		}

		/// <summary>
		/// Builds the key one character at a time from a 62-character alphabet.
		/// UnityEngine.Random.Range with int arguments excludes its maximum, so indices run 0 to
		/// 61. A length of 5 loops five times, and a length of 0 or less returns an empty string.
		/// </summary>
		public string RandomKey(int length) {
			string key = string.Empty;
			char[] chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();

			while(key.Length < length) {
				key += chars[UnityEngine.Random.Range(0, chars.Length)];
			}

			return key;
		}

		/// <summary>
		/// The reply carries an access code and its expires_in value (GetLinkAccountResponse).
		/// </summary>
		public void GetLinkAccountCode(Action<ResponseError, GetLinkAccountResponse> callback){
			ClientManager.Instance.Client.At ("/user/getLinkAccountCode")
				.Get<OZResponseWrapper<GetLinkAccountResponse>> (delegate(ResponseError err, OZResponseWrapper<GetLinkAccountResponse> res) {
					callback(err, res.result);
				});
		}
			
		public void UseLinkAccountCode(string linkAccountCode, Action<ResponseError, bool> callback){
			Dictionary<string, object> req = new Dictionary<string, object> ();
			req ["access_code"] = linkAccountCode;
			ClientManager.Instance.Client.At ("/user/consumeLinkAccountCode")
				.Body (req)
				.Post<OZResponseWrapper<bool>> (delegate(ResponseError err, OZResponseWrapper<bool> res) {
					if(err != null) {
						// On error the caller gets false; otherwise it gets the server's boolean
						// result.
						callback(err, false);
						return;
					}

					callback(err, res.result);
				});
		}
		
		public void GetPvpInfo(Action<ResponseError> callback)
		{
			// The season info in the reply is parsed but not passed on; the callback reports only
			// success or failure.
			ClientManager.Instance.Client.At ("/user/pvpInfo")
				.Post<OZResponseWrapper<GetPVPSeasonInfoResponse>> (delegate(ResponseError err, OZResponseWrapper<GetPVPSeasonInfoResponse> res) {
					if(err != null) {
						callback(err);
						return;
					}

					callback(null);
				});
		}

	}

	/// <summary>
	/// Game Center identity data, all as strings. It goes into User.GameCenterLogin for login and
	/// is sent whole under _gcInfo by LinkGameCenter.
	/// </summary>
	public class GameCenterInfo
	{
		public string publicKeyUrl;
		public string timestamp;
		public string signature;
		public string salt;
		public string playerID;
		public string alias;
		public string bundleID;
	}
}
