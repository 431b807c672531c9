using UnityEngine;

/// <summary>
/// Sends a named message to the scripts on one object (the method of that name is called on each
/// script that has one).
/// </summary>
public static class Messenger
{
    public static void Broadcast(GameObject target, string message)
    {
        if (target != null)
        {
            target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public static class Messenger<T>
{
    public static void Broadcast(GameObject target, string message, ref T arg)
    {
        if (target != null)
        {
            target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
