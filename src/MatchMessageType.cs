/// <summary>
/// Kind of an in-match message (MatchMessage.Type): an emote, or the number of spectators.
/// </summary>
public enum MatchMessageType
{
	EMOTE,
	SPECTATE_COUNT,
}
