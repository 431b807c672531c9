/// <summary>
/// Identifies this build: CL is the source change list it was built from (sent with requests and
/// naming the asset download folder), Number the build number and SimVersion the version of the
/// battle simulation, which the server matches players and replays by.
/// </summary>
public static class BuildInfo
{
	public const int CL = 1;
	public const int Number = 1;
	public const int SimVersion = 1;
}
