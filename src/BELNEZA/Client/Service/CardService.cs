/*
 * Wraps the card and deck endpoints of the shared client from ClientManager.Instance, and each
 * method sends one request and reports through its callback. Every handler checks the error first.
 * On failure the callback gets the error and null. Otherwise it gets the unwrapped result, or just
 * null for the update calls that return nothing. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BELNEZA.Client.Service
{
	public class CardService {
		public CardService() {

		}

		public void GetUserCards(Action<ResponseError, Model.Card> callback) {
			ClientManager.Instance.Client.At("/user/cards").Get<OZResponseWrapper<Model.Card>>((err, res) => {
				if (err != null) {
					callback(err, null);
					return;
				}
				callback(null, res.result);
			});
		}

		public void GetUserDecks(Action<ResponseError, Model.Deck> callback) {
			ClientManager.Instance.Client.At ("/user/decks").Get<OZResponseWrapper<Model.Deck>> ((err, res) => {
				if (err != null) {
					callback (err, null);
					return;
				}
				callback (null, res.result);
			});
		}

		/// <summary>
		/// Posts the whole deck object as the request body. The BaseResponseWrapper reply is
		/// discarded, so success is signalled only by a null error.
		/// </summary>
		public void UpdateUserDecks(Model.Deck userDeck, Action<ResponseError> callback) {
			ClientManager.Instance.Client.At ("/user/update-decks").Body (userDeck).Post<BaseResponseWrapper> ((err, res) => {
				if (err != null) {
					callback (err);
					return;
				}
				callback (null);
			});
		}

		public void UpdateUserSelectedDeck(int selectedDeck, Action<ResponseError> callback) {
			var body = new Dictionary<string, object> ();
			body ["selected_deck"] = selectedDeck;
			ClientManager.Instance.Client.At ("/user/update-selected-deck").Body (body).Post<BaseResponseWrapper> ((err, res) => {
				if (err != null) {
					callback (err);
					return;
				}
				callback (null);
			});
		}

		public void LevelUpCard(Model.UserCard card, Action<ResponseError, Model.UserCard> callback) {
			var body = new Dictionary<string, object> ();
			body ["id"] = card.ID;
			// Only the card's ID is sent, and the callback receives the UserCard the server
			// returns rather than the object passed in.
			ClientManager.Instance.Client.At ("/user/cards/level-up").Body (body).Post<OZResponseWrapper<Model.UserCard>> ((err, res) => {
				if (err != null) {
					callback (err, null);
					return;
				}
				callback (null, res.result);
			});
		}
	}
}
