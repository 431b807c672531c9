/*
 * Component that runs a renderer setup step on its own GameObject in Awake and Reset, including in
 * edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FXCustomVisibilityTracker : FXVisibilityTracker
{
    public void Awake()
    {
        SetupRenderer(gameObject);
    }

    public void Reset()
    {
        SetupRenderer(gameObject);
    }

    private void SetupRenderer(GameObject gameObject)
    {
    }
}
