/*
 * Quest cadence: DAILY is 0 and the default, and WEEKLY is 1.
 */
namespace BELNEZA.Client.Model
{
	public enum QuestType
	{
		DAILY,
		WEEKLY
	}
}
