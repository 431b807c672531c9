/*
 * Two progress states for the distance transform: Processing (0), then Completed (1).
 */
namespace TMPro
{
    public enum Compute_DistanceTransform_EventTypes { Processing, Completed }
}
