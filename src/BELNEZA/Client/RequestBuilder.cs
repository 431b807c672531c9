/*
 * Fluent request builder: callers set the path, headers, body and flags, then Get or Post sends
 * the request. The request goes over Socket.IO when the client's socket is open and over HTTP
 * otherwise, unless one transport is forced. Every attempt's outcome passes through one middleware
 * callback that handles cancellation, retries with growing delay and timeout, and finally queues
 * the result on the main thread. There the client and its middleware are notified before the
 * caller's callback runs. The _done flag ensures only one final result is ever delivered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using BestHTTP;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace BELNEZA.Client
{
	public class RequestBuilder
	{
		static string GET = "GET";
		static string POST = "POST";
		static string PUT = "PUT";
		static string DELETE = "DELETE";

		/// <summary>
		/// Built as unix seconds, a dash and a random number from 100 to 99999, for example
		/// "123-4567".
		/// </summary>
		private string _id;
		private Client _client;
		private Dictionary<string, string> _headers = new Dictionary<string, string>();
		private string _path;
		private string _method;
		private object _body;
		private bool _background = false;
		private bool _blocking = false;
		private string _rawBody;
		private int _attempt = 0;
		private int _maxAttempts = Client.MAX_ATTEMPTS;
		/// <summary>
		/// Grows on every retry in Send, so it holds the timeout of the latest attempt, not the
		/// configured one.
		/// </summary>
		private int _timeoutMs = Client.DEFAULT_TIMEOUT_MS;
		private bool _canceled;
		private List<string> _completedAttempts = new List<string>();
		private bool _forceHttp;
		private bool _forceSocket;
		private string _analyticsTarget = "placeholder";
		private OnDownloadProgressDelegate _downloadProgressDelegate;
		private bool _rawResponse;
		/// <summary>
		/// Set once a final result has been chosen; late responses and pending retry timers check
		/// it and stop.
		/// </summary>
		private bool _done;

		public RequestBuilder(Client client, string path)
		{
			var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			var timestamp = (int)(DateTime.UtcNow - unixEpoch).TotalSeconds;
			var queryParam = timestamp + "-" + UnityEngine.Random.Range(100, 100000);
			this._id = queryParam;
			this._client = client;
			this._path = path;
		}

		public string RequestId
		{
			get
			{
				return _id;
			}
		}

		public string Path
		{
			get
			{
				return _path;
			}
		}

		public bool IsBackground
		{
			get
			{
				return _background;
			}
		}

		public bool IsBlocking
		{
			get
			{
				return _blocking;
			}
		}

		public string Method
		{
			get
			{
				return _method;
			}
		}

		public string Host
		{
			get
			{
				return _client.URI;
			}
		}

		public string GetAnalyticsTarget
		{
			get
			{
				return _analyticsTarget;
			}
		}

		public int Attempt
		{
			get
			{
				return _attempt;
			}
		}

		/// <summary>
		/// Setting an existing key replaces its value; the value is stored through ToString, so a
		/// null value throws NullReferenceException.
		/// </summary>
		public RequestBuilder Header(string key, object value)
		{
			if (_headers.ContainsKey(key))
			{
				_headers.Remove(key);
			}

			this._headers.Add(key, value.ToString());
			return this;
		}

		public void Get<T>(Action<ResponseError, T> callback) where T : BaseResponseWrapper
		{
			this._method = RequestBuilder.GET;
			this.Send(callback);
		}

		public void Post<T>(Action<ResponseError, T> callback) where T : BaseResponseWrapper
		{
			this._method = RequestBuilder.POST;
			this.Send(callback);
		}

		public RequestBuilder Body(object obj)
		{
			this._body = obj;
			return this;
		}

		/// <summary>
		/// StringEnumConverter writes enums by name rather than number.
		/// </summary>
		public string BodyStr()
		{
			return JsonConvert.SerializeObject(this._body, new StringEnumConverter());
		}

		public RequestBuilder Background()
		{
			this._background = true;
			return this;
		}

		public RequestBuilder ForceHTTP()
		{
			this._forceHttp = true;
			return this;
		}

		public RequestBuilder ForceSocket()
		{
			this._forceSocket = true;
			return this;
		}

		public RequestBuilder Blocking()
		{
			this._blocking = true;
			return this;
		}

		public RequestBuilder AnalyticsTarget(string target)
		{
			this._analyticsTarget = target;
			return this;
		}

		public RequestBuilder MaxAttempts(int max)
		{
			this._maxAttempts = max;
			return this;
		}

		/// <summary>
		/// Takes seconds and stores milliseconds, for example 10 becomes 10000.
		/// </summary>
		public RequestBuilder Timeout(int timeoutSeconds)
		{
			this._timeoutMs = timeoutSeconds * 1000;
			return this;
		}

		public RequestBuilder DownloadProgresss(OnDownloadProgressDelegate progressDelegate)
		{
			_downloadProgressDelegate = progressDelegate;
			return this;
		}

		public RequestBuilder RawResponse()
		{
			this._rawResponse = true;
			return this;
		}

		/// <summary>
		/// Only sets a flag: nothing in flight is aborted, and the caller gets Aborted when the
		/// next response for this request comes back.
		/// </summary>
		public void Cancel()
		{
			this._canceled = true;
		}

		public bool IsCanceled()
		{
			return this._canceled;
		}

		private void Send<T>(Action<ResponseError, T> callback) where T : BaseResponseWrapper
		{
			// The timer fires on a thread-pool thread, so the resend is moved to the main thread
			// through QueueEvent; it is skipped if a final result arrived in the meantime.
			Action<int> _retry = delegate(int delaySeconds)
			{
				object timer = EasyTimer.SetTimeout(delegate
				{
					if (!this._done)
					{
						MainThreadManager.Instance.QueueEvent(delegate
						{
							this.Send(callback);
						});
					}
				}, delaySeconds * 1000);
			};

			// _attempt is incremented later in this method, so the second attempt sees 1 here and
			// the timeout compounds. For example, 10000 ms with a factor of 0.5 becomes 15000 ms
			// on the second attempt and 30000 ms on the third.
			if (this._attempt > 0)
			{
				this._timeoutMs = (int)((double)this._timeoutMs + (double)this._timeoutMs * this._attempt * Client.TIMEOUT_ATTEMPT_FACTOR);
			}

			float startTime = 0;

			// The start time is filled in when the queued main-thread event runs, not on this
			// line.
			GetRealtime(delegate(float time)
			{
				startTime = time;
			});

			Action<ResponseError, T> middlewareCallback = delegate(ResponseError err, T res)
			{
				//only run once            
				if (this._done)
				{
					return;
				}

				// An ignored error drops this response without setting _done, so no callback is
				// made for it.
				if (err != null && err.ignore)
				{
					return;
				}

				if (this._canceled)
				{
					this._done = true;
					callback(ResponseError.Aborted(), null);
					return;
				}

				//retry if retriable and not above attempt threshold
				if (err != null && err.retriable && this._attempt < this._maxAttempts)
				{
					_retry(err.retryDelaySeconds * this._attempt);
					return;
				}

				this._done = true;

				// The round-trip time in milliseconds is reported with the server's processing
				// time, and only for successful responses.
				GetRealtime(delegate(float time)
				{
					if (_client == null)
					{
						return;
					}

					if (res == null)
					{
						return;
					}

					this._client.AddResponseTime((time - startTime) * 1000f, res.ProcessingTimeMS);
				});

				// On the main thread, the steps run in this order: link the response to this
				// request, mark background errors silent, tell the client the request is done, run
				// the after-response middleware, then call the caller's callback.
				MainThreadManager.Instance.QueueEvent(delegate
				{
					if (res != null)
					{
						res.OriginalRequest = this;
					}

					if (err != null && this.IsBackground)
					{
						err.silent = true;
					}

					this._client.RequestDone(this);

					this._client.Middleware.ExecuteAfterResponse(err, res);

					if (err != null)
					{
						callback(err, null);
					}
					else
					{
						callback(null, res);
					}

				});
			};

			// Reached on entry when no attempts remain, for example MaxAttempts(0) fails the first
			// Send with TimedOut without sending anything.
			if (this._attempt >= this._maxAttempts)
			{
				middlewareCallback(ResponseError.TimedOut(), null);
			}
			else
			{
				// The before-request middleware runs on every attempt, including retries, before
				// the attempt counter moves.
				this._client.Middleware.ExecuteBeforeRequest(this);
				this._attempt++;

				Action send = delegate
				{
					MainThreadManager.Instance.QueueEvent(delegate
					{
						// Transport priority: a forced socket, then forced HTTP, then the socket
						// if it is open, otherwise HTTP.
						if (_forceSocket)
						{
							this.SendSocketMessage(middlewareCallback);
						}
						else if (_forceHttp)
						{
							this.SendHTTP(middlewareCallback);
						}
						else if (_client.Socket != null && _client.Socket.IsOpen)
						{
							this.SendSocketMessage(middlewareCallback);
						}
						else
						{
							this.SendHTTP(middlewareCallback);
						}
					});
				};
				send();
			}
		}

		/// <summary>
		/// Time.realtimeSinceStartup is read inside a queued main-thread event, and the callback
		/// receives the value later rather than immediately.
		/// </summary>
		private void GetRealtime(Action<float> callback)
		{
			MainThreadManager.Instance.QueueEvent(delegate
			{
				float realtime = Time.realtimeSinceStartup;
				callback(realtime);
			});
		}

		private void SendHTTP<T>(Action<ResponseError, T> callback) where T : BaseResponseWrapper
		{
			// The URL is the client URI with the path appended directly, so any separator must
			// come from one of them.
			string pathUrl = this._client.URI + this._path;

			HTTPMethods postType = HTTPMethods.Get;

			if (this._method == RequestBuilder.POST)
			{
				postType = HTTPMethods.Post;
			}
			else if (this._method == RequestBuilder.PUT)
			{
				postType = HTTPMethods.Put;
			}
			else if (this._method == RequestBuilder.DELETE)
			{
				postType = HTTPMethods.Delete;
			}

			// A GET carries its body as query parameters; values are URL-encoded.
			if (this._method == RequestBuilder.GET && this._body != null)
			{
				string bodyStr = JsonConvert.SerializeObject(this._body);
				Dictionary<string, object> bodyDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(bodyStr);

				// For example, a body with count 2 and name "a b" appends "?count=2&name=a%20b";
				// if the path already has a "?", parameters are joined with "&".
				foreach (KeyValuePair<string, object> kvp in bodyDict)
				{
					if (!pathUrl.Contains("?"))
					{
						pathUrl += "?";
					}
					else
					{
						pathUrl += "&";
					}

					pathUrl += kvp.Key + "=" + Uri.EscapeDataString(Convert.ToString(kvp.Value));
				}
			}

			HTTPRequest request = new HTTPRequest(new Uri(pathUrl), postType, delegate(HTTPRequest req, HTTPResponse res)
			{
				// Status 500 and above is reported as a retriable ServerUnavailable before the
				// request state is looked at.
				if (res != null && res.StatusCode >= 500)
				{
					callback(ResponseError.ServerUnavailable(res.StatusCode), null);
					return;
				}

				switch (req.State)
				{
					case HTTPRequestStates.Finished: //request respond
						if (this._rawResponse)
						{
							BaseResponseWrapper wrapper = new BaseResponseWrapper();
							wrapper.httpResponse = res;

							// In raw mode the body is not parsed: the wrapper carries only the
							// HTTP response.
							callback(null, (T)Convert.ChangeType(wrapper, typeof(T)));
						}
						else
						{
							ResponseDeserializer.DeserializeHTTPResponse(this, res.DataAsText, delegate(ResponseError err, T obj)
							{
								if (err != null)
								{
									callback(err, null);
								}
								else
								{
									callback(null, obj);
								}
							});
						}

						break;
					case HTTPRequestStates.Error:
						callback(ResponseError.NoConnection(), null);
						break;
					case HTTPRequestStates.Aborted:
						callback(ResponseError.Aborted(), null);
						break;
					case HTTPRequestStates.ConnectionTimedOut:
						callback(ResponseError.TimedOut(), null);
						break;
					case HTTPRequestStates.TimedOut:
						callback(ResponseError.TimedOut(), null);
						break;
					default:
					break;
				}
			});

			request.Timeout = TimeSpan.FromMilliseconds(this._timeoutMs);

			request.ConnectTimeout = TimeSpan.FromMilliseconds(this._timeoutMs);

			// The body is always serialized into _rawBody but attached only for non-GET methods,
			// since a GET sends it in the query string.
			this._rawBody = JsonConvert.SerializeObject(this._body, new StringEnumConverter());

			if (this._method != RequestBuilder.GET)
			{
				request.RawData = Encoding.UTF8.GetBytes(_rawBody);
			}

			foreach (KeyValuePair<string, string> kvp in _headers)
			{
				request.AddHeader(kvp.Key, kvp.Value);
			}

			if (_downloadProgressDelegate != null)
				request.OnProgress = _downloadProgressDelegate;

			request.AddHeader("Content-Type", "application/json");
			request.AddHeader("Accepts", "application/json");

			request.Send();
		}

		/// <summary>
		/// Sends the Payload of headers and body as an event named by the path, with an
		/// acknowledgement callback. The ack, a socket Error or Disconnect event, or the timeout
		/// can each end the call, and the local done flag lets only the first one report. The Error
		/// and Disconnect handlers are removed when the ack arrives.
		/// </summary>
		private void SendSocketMessage<T>(Action<ResponseError, T> callback) where T : BaseResponseWrapper
		{
			if (!this._client.Socket.IsOpen)
			{
				callback(ResponseError.NoConnection(), null);
				return;
			}

			Payload payload = new Payload(_headers, this._body);

			this._rawBody = JsonConvert.SerializeObject(payload, new StringEnumConverter());

			bool done = false;

			SocketIOCallback socketErrorCallback = delegate(Socket socket, Packet packat, object[] args)
			{
				if (done)
				{
					return;
				}

				done = true;
				callback(ResponseError.TimedOut(), null);
			};

			this._client.Socket.On(SocketIOEventTypes.Error, socketErrorCallback);
			this._client.Socket.On(SocketIOEventTypes.Disconnect, socketErrorCallback);


			// This fires on a thread-pool thread, and the callback then reaches
			// middlewareCallback, which queues the final result onto the main thread.
			EasyTimer.SetTimeout(delegate
			{
				if (!done)
				{
					callback(ResponseError.TimedOut(), null);
					done = true;
				}
			}, _timeoutMs);

			this._client.Socket.Emit(this._path, new SocketIOAckCallback(delegate(Socket socket, Packet packet, object[] args)
			{
				if (done)
				{
					return;
				}

				done = true;

				this._client.Socket.Off(SocketIOEventTypes.Error, socketErrorCallback);
				this._client.Socket.Off(SocketIOEventTypes.Disconnect, socketErrorCallback);

				ResponseDeserializer.DeserializeSocketResponse(this, args, delegate(ResponseError err, T obj)
				{
					if (err != null)
					{
						callback(err, null);
					}
					else
					{
						callback(null, obj);
					}
				});
			}), this._rawBody);
		}

		private void LogWaitingResponses(string prefix)
		{
			var it = _client.GetWaitingResponses();

			foreach (KeyValuePair<string, Action> kvp in it)
			{
			}
		}
	}
}
