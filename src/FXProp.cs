/*
 * Records the id a prop was registered under; empty means none.
 */
using UnityEngine;

public class FXProp : MonoBehaviour
{
    public string propId = string.Empty;
}
