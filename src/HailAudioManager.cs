/*
 * Plays the "ui_purchase" bank sound whenever the "PRODUCT_PURCHASE_SUCCESSFUL" game event fires,
 * listening from Start until OnDestroy.
 */
using BELNEZA.Events;
using UnityEngine;
public class HailAudioManager : MonoBehaviour
{
	private void Start() 
	{
		GameEventsManager.Instance.RegisterListener("PRODUCT_PURCHASE_SUCCESSFUL", ProductPurchased);
	}

	private void OnDestroy()
	{
		GameEventsManager.Instance.UnregisterListener("PRODUCT_PURCHASE_SUCCESSFUL", ProductPurchased);
	}

	private void ProductPurchased()
	{
		AudioManager.Instance.PlayFromAudioBank("ui_purchase");
	}
}
