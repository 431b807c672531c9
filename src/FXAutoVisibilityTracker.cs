/*
 * Fills the tracker's renderer fields from this object and its children, but only when no parent
 * object is passed in.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FXAutoVisibilityTracker : FXVisibilityTracker
{
    public void SetupRenderer(GameObject parent)
    {
        if (parent == null)
        {
            //master renderer (for options)
            masterRenderer = GetComponent<Renderer>();

            renderer = GetComponent<Renderer>();
            childRenderers = GetComponentsInChildren<Renderer>();
        }
    }
}
