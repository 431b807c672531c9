/// <summary>
/// Track that carries a free-form userData string and uses no prefab.
/// </summary>
public class FXMessageTrack : FXTrack
{
    public string userData = string.Empty;

    public override bool UsesPrefab()
    {
        return false;
    }
}
