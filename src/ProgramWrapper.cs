/*
 * Gamedata collection of ProgramData entries keyed by string, with no extra lookups.
 */
using BELNEZA.Client.Gamedata;

public class ProgramWrapper : BaseGameData<ProgramData, string>
{
}
