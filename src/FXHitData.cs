/*
 * Plain data for one hit; SecondaryID defaults to -1 and the secondary target list starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXHitData
{
    public int HitID;
    public GameObject target;
    public int SecondaryID = -1;
    public List<GameObject> secondaryTargetList = new List<GameObject>();
    public int hitEventIndex;
}
