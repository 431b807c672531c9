/*
 * Removes a flying icon: it plays the out clip and destroys the object when the clip ends, or
 * destroys it at once when no Animation is set.
 */
using BELNEZA.Keystone;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class FlyingIcon : MonoBehaviour
	{
		public Image Icon = null;
		public Animation Animation = null;

		const string ANIM_IN = "FlyingObject_In";
		const string ANIM_OUT = "FlyingObject_Out";

		public void Remove()
		{
			if(Animation != null)
				StartCoroutine(Animation.PlayWithCallback(ANIM_OUT, () =>
					{
						Destroy(gameObject);
					}));
			else
				Destroy(gameObject);
		}
	}
}
