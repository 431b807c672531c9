/*
 * Aspect ratios: 16:9 (0, the default), then 4:3 and 3:2.
 */
namespace BELNEZA.Keystone.UI
{
	public enum ScreenRatio
	{
		RATIO_16_9,
		RATIO_4_3,
		RATIO_3_2
	}
}
