/*
 * Carries the event type together with the controller and sequence it concerns.
 */
using UnityEngine;

public class SuperCamEventArgs
{
    public SuperCamManager.CameraEvents EventType;
    public SuperCamController SuperCam;
    public SuperCamSequence Sequence;
}
