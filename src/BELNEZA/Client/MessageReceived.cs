/*
 * Generic envelope for an incoming message, carrying a payload, a message ID and an
 * acknowledgement flag.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client
{
	public class MessageReceived<T>
	{
		public T payload;

		[JsonProperty("_msg_id_")]
		public string MessageId;

		[JsonProperty("_must_ack_")]
		public bool MustAck;
	}
}
