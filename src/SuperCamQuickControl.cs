/*
 * Declares an empty MonoBehaviour with no fields, methods or behaviour of its own.
 */
#region - - - - - - using - - - - - -


using UnityEngine;

#endregion

public class SuperCamQuickControl : MonoBehaviour 
{
}
