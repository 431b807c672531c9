namespace PlatformSupport.Collections.Specialized
{
    /// <summary>
    /// The arguments of a CollectionChanged event.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : System.EventArgs
    {
    }
}
