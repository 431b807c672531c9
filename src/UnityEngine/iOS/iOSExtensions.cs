/*
 * Declares an internal delegate type for parameterless methods that return an int.
 */
namespace UnityEngine.iOS
{
	internal delegate int internalCall();
}
