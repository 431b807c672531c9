/*
 * Calls the settings and first-time-experience endpoints through ClientManager.Instance.Client.
 * The Get, Complete and Batch calls return the server's updated UserSettings to the caller.
 * FTEChooseCard records the current card ids before posting and updates CardManager locally on
 * success. SaveOptions and CompleteRateMyApp take no callback and ignore the server's reply.
 */
namespace BELNEZA.Client.Service
{
	using System;
	using System.Collections.Generic;
	using OZ;
	using UnityEngine;
	using Newtonsoft.Json;
	using BELNEZA.Client;
	using BELNEZA.Client.Model;

	public class UserSettingsService
	{
		public UserSettingsService ()
		{
		}

		public void GetSettings(Action<ResponseError, UserSettings> callback) {
			ClientManager.Instance.Client.At ("/settings")
				.Get<OZResponseWrapper<UserSettings>> (delegate(ResponseError err, OZResponseWrapper<UserSettings> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(null, res.result);
				});
		}

		/// <summary>
		/// Marks one first-time-experience checkpoint as done and returns the settings the server
		/// sends back.
		/// </summary>
		public void CompleteFTECheckpoint(string fte_id, Action<ResponseError, UserSettings> callback)
		{
			var req = new Dictionary<string, object> ();
			req ["fte_id"] = fte_id;

			ClientManager.Instance.Client.At ("/fte/checkpoint")
				.Body (req)
				.Post<OZResponseWrapper<UserSettings>> (delegate(ResponseError err, OZResponseWrapper<UserSettings> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(err, res.result);
				});
		}

		/// <summary>
		/// Sends many checkpoint ids in one request under fte_list.
		/// </summary>
		public void BatchUpdateFTE(List<string> fteList, Action<ResponseError, UserSettings> callback)
		{
			var req = new Dictionary<string, object> ();
			req ["fte_list"] = fteList;

			ClientManager.Instance.Client.At ("/fte/batchUpdateFte")
				.Body (req)
				.Post<OZResponseWrapper<UserSettings>> (delegate(ResponseError err, OZResponseWrapper<UserSettings> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(err, res.result);
				});
		}

		public void FTEChooseCard(string cardId, Action<ResponseError> callback)
		{
			var req = new Dictionary<string, object> ();
			req ["card_id"] = cardId;
			// Previous card ids are stored before the request goes out, so they reflect the state
			// before the chosen card is applied.
			CardManager.Instance.StorePreviousCardIds ();

			ClientManager.Instance.Client.At ("/fte/choose-card")
				.Body (req)
				.Post<BaseResponseWrapper> (delegate(ResponseError err, BaseResponseWrapper res) {
					if(err != null) {
						callback(err);
						return;
					}

					// The amount comes from the game-data constant fte_choose_card_amount, with 0
					// when it is absent. It is passed to UpdateCardAmounts in a one-entry map of
					// card id to amount.
					var amount = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("fte_choose_card_amount", 0);
					var dict = new Dictionary<string, int>{{ cardId, amount }};
					CardManager.Instance.UpdateCardAmounts(dict);

					callback (null);
				});
		}

		public void SaveOptions(UserSettings settings)
		{
			var req = new Dictionary<string, object> ();
			// Only the Options part of the settings is sent, not the whole object.
			req ["options"] = settings.Options; 
			ClientManager.Instance.Client.At ("/settings/options")
				.Body (req)
				.Post<OZResponseWrapper<UserSettings>> (delegate(ResponseError err, OZResponseWrapper<UserSettings> res) {
					if(err != null)
					{
						return;
					}
				});
		}
		
		public void CompleteRateMyApp(UserSettings settings) {
			// The local flag is set before the request and stays set whatever the server answers.
			settings.RateMyAppComplete = true;
			ClientManager.Instance.Client.At ("/settings/rate-my-app")
				.Background ()
				.Get<OZResponseWrapper<UserSettings>> (delegate(ResponseError err, OZResponseWrapper<UserSettings> res) {
					if(err != null)
					{
						return;
					}						
				});
		}
	}
}
