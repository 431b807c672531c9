namespace UI
{
    /// <summary>
    /// Interface to implement for objects that listen to the information from the CanvasDragInput.
    /// </summary>
    public interface ICanvasDragInputListener
    {
        /// <summary>
        /// The Vector3 arrives as a copy, so a listener changing it does not affect the caller's
        /// value.
        /// </summary>
        void OnDrag(UnityEngine.Vector3 value);
    }
}
