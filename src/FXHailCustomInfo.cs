/*
 * Extends FXCustomInfo with a team id plus a projectile speed and time, and the speed and time
 * stay at -1 until they are assigned.
 */
using UnityEngine;

public class FXHailCustomInfo : FXCustomInfo
{
    public FXHailCustomInfo()
    {}

    private int _teamId;
    public int TeamId
    {
        get { return _teamId; }
        set { _teamId = value; }
    }

    private float _projectileSpeed = -1;
    public float ProjectileSpeed
    {
        get {return _projectileSpeed;}
        set {_projectileSpeed = value;}
    }

    private float _projectileTime = -1;
    public float ProjectileTime
    {
        get {return _projectileTime;}
        set {_projectileTime = value;}
    }
}
