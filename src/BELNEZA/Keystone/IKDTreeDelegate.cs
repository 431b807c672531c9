/*
 * Callbacks that give a KD tree over items of T what it needs: per-axis compare values chosen by
 * compareIndex, node filtering, tie-breaking, bounds, identity, distances and logging.
 */
namespace BELNEZA.Keystone
{
    public interface IKDTreeDelegate<T>
    {
        int KDTreeGetCompareValue(T target, int compareIndex);
        /// <summary>
        /// The squared forms return long, which is wide enough for the square of any int.
        /// </summary>
        long KDTreeGetCompareValueSq(T target, int compareIndex);
        bool KDTreeIsValidNode(T source, T target);
        bool KDTreeChooseEquivalent(T source, T target1, T target2);
        KDTreeBoundingBox KDTreeGetMaxBoundingBox();
        bool KDTreeIsSameItem(T itemA, T itemB);
        int KDTreeGetDistance(T source, T target);
        int KDTreeGetDistance(int aX, int aY, int bX, int bY);
        long KDTreeGetDistanceSq(T source, T target);
        long KDTreeGetDistanceSq(int aX, int aY, int bX, int bY);
        void KDTreeLogClosest(T source, T target, int distance, string info);
    }
}
