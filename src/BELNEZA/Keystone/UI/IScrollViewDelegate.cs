/*
 * Gives a scroll view its cell count, and each cell's path and contents by index.
 */
namespace BELNEZA.Keystone.UI
{
	public interface IScrollViewDelegate
	{
		int CellCount ();
		string GetCellPath (int index);
		void SetCell (int index, ScrollViewCell cell);
	}
}
