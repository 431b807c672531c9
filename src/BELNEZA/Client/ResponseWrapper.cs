/*
 * Holds the data types shared by requests and responses: ResponseError and its preset factories,
 * the common response fields in BaseResponseWrapper, a generic wrapper with a typed result, and
 * the Payload envelope used for socket sends.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client
{
	/// <summary>
	/// In RequestBuilder, retriable decides whether to resend, silent is set for background
	/// requests, ignore drops the response, and retryDelaySeconds is multiplied by the attempt
	/// number.
	/// </summary>
	public class ResponseError
	{
		public string message;
		public int statusCode;
		public bool retriable;
		public bool fatal;
		public bool silent;
		public bool ignore;
		public int retryDelaySeconds = Client.DEFAULT_DELAY_RETRY_SECONDS;

		public ResponseError()
		{
		}

		public ResponseError(string message)
		{
			this.message = message;
		}

		/// <summary>
		/// Retriable but not fatal: a response that could not be parsed gets resent.
		/// </summary>
		public static ResponseError ParsingError()
		{
			return new ResponseError
			{
				message = "ID_ERROR_PARSING_RESPONSE",
				statusCode = 0,
				retriable = true
			};
		}

		public static ResponseError TimedOut()
		{
			return new ResponseError
			{
				message = "ID_ERROR_CANNOT_CONNECT",
				statusCode = 0,
				retriable = true,
				fatal = true
			};
		}

		public static ResponseError NoConnection()
		{
			return new ResponseError
			{
				message = "ID_ERROR_CONNECTION_NOT_AVAIL",
				statusCode = 0,
				retriable = true,
				fatal = true
			};
		}

		/// <summary>
		/// Same message as NoConnection, but not fatal and marked silent.
		/// </summary>
		public static ResponseError SilentSocketIOError()
		{
			return new ResponseError
			{
				message = "ID_ERROR_CONNECTION_NOT_AVAIL",
				statusCode = 0,
				retriable = true,
				fatal = false,
				silent = true
			};
		}

		public static ResponseError ServerUnavailable(int statusCode)
		{
			return new ResponseError
			{
				message = "ID_ERROR_SERVER_UNAVAIL",
				statusCode = statusCode,
				retriable = true,
				fatal = true
			};
		}

		/// <summary>
		/// Not retriable and silent; returned for canceled requests and aborted HTTP requests.
		/// </summary>
		public static ResponseError Aborted()
		{
			return new ResponseError
			{
				message = "ID_ERROR_ABORTED",
				statusCode = 0,
				retriable = false,
				silent = true
			};
		}
	}

	/// <summary>
	/// A non-null error makes DeserializeHTTPResponse report a failure instead of a result, and
	/// ProcessingTimeMS goes to the client's response-time tracking together with the measured
	/// round trip.
	/// </summary>
	public class BaseResponseWrapper
	{
		public Model.User user;
		public Model.UserStat stat;

		[JsonProperty("inventory")]
		public Model.Inventory Inventory;

		[JsonProperty("deck")]
		public Model.Deck Deck;

		[JsonProperty("cards")]
		public Model.Card Card;

		public Dictionary<string, string> headers;
		public ResponseGameData gamedata;

		[JsonProperty("ts")]
		public double TS;
		public ResponseError error;

		[JsonProperty("res_id")]
		public string ResponseId;

		/// <summary>
		/// Not read from JSON: httpResponse is filled only for raw responses, and OriginalRequest
		/// is set on the main thread before the caller's callback.
		/// </summary>
		[JsonIgnore]
		public BestHTTP.HTTPResponse httpResponse;

		[JsonIgnore]
		public RequestBuilder OriginalRequest;

		[JsonProperty("p_ms")]
		public float ProcessingTimeMS;
	}

	public class ResponseGameData
	{
		public string version;
		public string hash;
		public string url;
	}

	public class ResponseWrapper<T>: BaseResponseWrapper
	{
		public T result;
	}

	/// <summary>
	/// Serialized as an object with "headers" and "body" keys when a request is sent over the
	/// socket.
	/// </summary>
	public class Payload
	{
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public object body;

		/// <summary>
		/// Keeps a reference to the given dictionary, so later header changes on the builder show
		/// up here.
		/// </summary>
		public Payload(Dictionary<string, string> headers, object body)
		{
			this.headers = headers;
			this.body = body;
		}
	}
}
