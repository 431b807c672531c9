/*
 * Holds one shared read-only string, MOVELAYOUTID, for use across the effect code.
 */
using UnityEngine;
using Newtonsoft.Json;

public class FXGlobals
{
    public static readonly string MOVELAYOUTID = "default_layout";
}
