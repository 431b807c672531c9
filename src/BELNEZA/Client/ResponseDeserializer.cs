/*
 * Turns socket acknowledgement arguments or HTTP body text into an error or result pair and calls
 * the callback once. Parsing failures become a retriable ParsingError. An exception thrown from
 * inside the callback is rethrown rather than reported a second time as a parsing error.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client
{
	public class ResponseDeserializer
	{
		public ResponseDeserializer()
		{
		}

		public static void DeserializeSocketResponse<T>(RequestBuilder req, object[] args, Action<ResponseError, T> callback)
		{
			string path = string.Empty;

			if (req != null)
			{
				path = req.Path;
			}

			bool callbackInvoked = false;

			try
			{
				// The first ack argument holds an error object and the second holds the result,
				// either as a dictionary or as a JSON string; fewer than two arguments throws and
				// becomes a ParsingError.
				Dictionary<string, object> res1 = args[0] as Dictionary<string, object>;
				Dictionary<string, object> res2 = args[1] as Dictionary<string, object>;

				//Error
				if (res1 != null)
				{
					ResponseError err = JsonConvert.DeserializeObject<ResponseError>(JsonConvert.SerializeObject(res1));

					if (req != null && req.IsBackground)
					{
						err.silent = true;
					}

					callbackInvoked = true;
					callback(err, default(T));

					return;
				}

				//Good response
				string jsonStr = null;

				// A result that arrived as a string is passed to the deserializer as is instead of
				// being re-serialized.
				if (res2 == null && args[1] is string)
				{
					jsonStr = args[1] as string;
				}
				else
				{
					jsonStr = JsonConvert.SerializeObject(res2);
				}

				T obj = JsonConvert.DeserializeObject<T>(jsonStr);

				callbackInvoked = true;
				callback(null, obj);
			}
			catch (Exception e)
			{
				// The callback has already run, so this exception came from the caller's code and
				// is passed on unchanged.
				if (callbackInvoked)
				{
					throw;
				}

				callback(ResponseError.ParsingError(), default(T));
			}
		}

		public static void DeserializeHTTPResponse<T>(RequestBuilder req, string data, Action<ResponseError, T> callback) where T : BaseResponseWrapper
		{
			bool callbackInvoked = false;

			try
			{
				// The whole body is deserialized to T, and a server error travels inside it in the
				// error field; null or unparsable data throws and becomes a ParsingError.
				var res = JsonConvert.DeserializeObject<T>(data);

				if (res.error != null)
				{
					if (req != null && req.IsBackground)
					{
						res.error.silent = true;
					}

					callbackInvoked = true;
					callback(res.error, null);
				}
				else
				{
					callbackInvoked = true;
					callback(null, res);
				}
			}
			catch (Exception e)
			{
				if (callbackInvoked)
				{
					throw;
				}

				callback(ResponseError.ParsingError(), null);
			}
		}
	}
}
