/*
 * Guild join policy, OPEN (0) or ASK_TO_JOIN (1), marked serializable.
 */
using System;

namespace BELNEZA.Client.Model
{
	[Serializable]
	public enum GuildTypes
	{
		OPEN,
		ASK_TO_JOIN
	}
}
