/*
 * Moves this object to a target's position, plays a non-looping effect there, and destroys itself
 * once no effect is held.
 */
using static BELNEZA.AssetManager;
using UnityEngine;

public class HailDeath : MonoBehaviour
{
	private FX _currentFx;

	public void KickOffDeath(GameObject t, string id)
	{
        // A later call while an effect is held is ignored.
        if (_currentFx != null)
        {
            return;
        }

		this.gameObject.transform.position = t.transform.position;

		this._currentFx = FXManager.Instance.LoadFX(id, this.gameObject, AssetStorage.TEMPORARY, false);

		if (this._currentFx != null)
		{
			this._currentFx.useStandardUpdate = true;
            this._currentFx.loop = false;
            this._currentFx.Play();
		}
	}

	private void Update()
	{
        // This is also true before KickOffDeath runs or when LoadFX returned null, so the object
        // is then destroyed on its next Update.
        if (this._currentFx == null)
        {
            Destroy(this.gameObject);
        }
	}

	
}
