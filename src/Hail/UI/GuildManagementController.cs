/*
 * An empty UI component; any behaviour comes from its UIMonoBehaviour base.
 */
using UnityEngine;

using BELNEZA.Keystone.UI;

namespace Hail.UI
{
	public class GuildManagementController : UIMonoBehaviour
	{
	}
}
