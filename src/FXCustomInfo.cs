/*
 * Empty class with no members, usable only as a type.
 */
using UnityEngine;

public class FXCustomInfo
{
}
