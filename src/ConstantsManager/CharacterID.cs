/*
 * Defines string ids for eight characters and gathers all of them into one list.
 */
using System.Collections.Generic;

namespace ConstantsManager
{
public class CharacterID
{
	public const string TINMAN = "tinman";
	public const string SCARECROW = "scarecrow";
	public const string OPHELIA = "ophelia";
	public const string LION = "lion";
	public const string JACK = "jack";
	public const string ELEKTRA = "elektra";
	public const string MORANA = "morana";
    public const string SHARDS = "shards";

    /// <summary>
    /// Each read builds a new list in the order of the constants above, so a caller changing the
    /// result does not affect later reads.
    /// </summary>
    public static List<string> ALL_CHARACTERS
    {
        get
        {
            return new List<string>()
            {
                TINMAN,
                SCARECROW,
                OPHELIA,
                LION,
                JACK,
                ELEKTRA,
                MORANA,
                SHARDS
            };
        }
    }
}
}
