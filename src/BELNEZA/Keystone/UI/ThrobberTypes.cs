/*
 * Bit flags that combine, so UI | SERVER is 3 and NONE (0) means no bit set.
 */
using System;

namespace BELNEZA.Keystone.UI
{
	[Flags]
	public enum ThrobberTypes
	{
		NONE			= 0,

		UI				= 0x01 << 0,
		SERVER			= 0x01 << 1,
		BATTLE			= 0x01 << 2,

		TUTORIAL		= 0x01 << 3,
		HEARTBEAT		= 0x01 << 4
	}
}
