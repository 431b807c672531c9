/*
 * Something that plays, can be asked whether it is still playing, and can be skipped, named by
 * SkipId.
 */
namespace BELNEZA.Keystone.UI
{
	public interface ISkippable
	{			
		string SkipId { get; }

		bool IsPlaying();
		void Skip();

	}
}
