/// <summary>
/// A settings block that draws itself in a custom inspector and can be folded.
/// </summary>
public interface IRenderable
{
	bool Collapsed { get; set; }
	bool Render();
}
