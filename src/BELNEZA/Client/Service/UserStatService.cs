/*
 * Fetches the user's stats with a GET to /stats and returns the payload read from res.stat, or
 * null with the error.
 */
namespace BELNEZA.Client.Service
{
	using System;
	using UnityEngine;
	using OZ;
	using BELNEZA.Client;
	using BELNEZA.Client.Model;

	public class UserStatService
	{
		public UserStatService ()
		{
		}

		public void UpdateStats(Action<ResponseError, UserStat> callback) {
			ClientManager.Instance.Client.At ("/stats")
				.Get<OZResponseWrapper<UserStat>> (delegate(ResponseError err, OZResponseWrapper<UserStat> res) {
					if(err != null) {
						callback(err, null);
						return;
					}

					callback(null, res.stat);
				});
		}
	}
}
