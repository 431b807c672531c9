namespace ConstantsManager
{

/// <summary>
/// Ids for localized text; each value is a lookup key, so renaming a value breaks every text table
/// that uses it.
/// </summary>
public class LocConstants
{
#region many different id locations
    //begin button ids

    public const string BUTTON_BUY_MULTI_WITH_CURRENCY_ID = "ID_BUTTON_BUY_MULTI_WITH_CURRENCY";
    /// <summary>
    /// Values here differ from the constant names in places, so search by the string value when
    /// tracing usage.
    /// </summary>
    public const string BUTTON_BUY_MULTI_WITH_REAL_CURRENCY_ID = "ID_BUTTON_BUY_MULTI_WITH_REAL_CURRENCY";

    public const string BUTTON_BATTLE_AUTO_PLAY_ON = "ID_BUTTON_AUTO_PLAY_ON";

    public const string BUTTON_BATTLE_AUTO_PLAY_OFF = "ID_BUTTON_AUTO_PLAY_OFF";

    public const string BUTTON_BATTLE_FAST_FORWARD = "ID_BUTTON_FAST_FORWARD_RATE";
    //end button ids

    //begin battle callout ids

    public const string CALLOUT_BATTLE_YOUR_TURN = "ID_CALLOUT_YOUR_TURN";

    /// <summary>
    /// Per-character description ids are built by appending a character id to
    /// CHARACTER_DESC_IN_DEPTH_PREFIX, which ends in an underscore for that reason.
    /// </summary>
    public const string CALLOUT_BATTLE_OPPONENTS_TURN = "ID_CALLOUT_OPPONENTS_TURN";
    //end battle callout ids

    //begin character desciption ids
    public const string CHARACTER_DESC_IN_DEPTH_PREFIX = "ID_CHARACTER_DESC_IN_DEPTH_";
    //end character descriptions ids
#endregion
}
}
