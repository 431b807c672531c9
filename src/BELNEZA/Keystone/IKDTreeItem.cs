/*
 * Item placed in a KD tree by integer X/Y position and named by a string ID.
 */
namespace BELNEZA.Keystone
{
    public interface IKDTreeItem<T>
    {
        int KDPosX { get; }
        int KDPosY { get; }

        string KDID { get; }
    }
}
