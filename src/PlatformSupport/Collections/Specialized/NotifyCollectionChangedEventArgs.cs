namespace PlatformSupport.Collections.Specialized
{
    /// <summary>
    /// Describes a CollectionChanged event: what kind of change happened.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : System.EventArgs
    {
        public NotifyCollectionChangedAction Action { get; private set; }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action)
        {
            Action = action;
        }
    }
}
