/*
 * Spawns projectiles when a projectile track's event fires. StartEvent picks hit targets from the
 * owning move by spawn mode and the container's projectile index, then advances that index so the
 * next event takes the next target. ProcessProjectile builds one projectile object per target, or
 * per secondary target. It resolves a target point from TargetArea, an impact transform from
 * impactBone and a start point from projectileSource. These go, with the authored flight settings,
 * to FXProjectileTest.Initialize. Custom info on the move can switch the flight to time-based and
 * override the team id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BELNEZA.Simulation;
using BELNEZA.Keystone;

[System.Serializable, FXEvent(typeof(FXProjectileTrack))]
public class FXSpawnProjectileEvent : FXEvent
{
    /// <summary>
    /// Ticks taken off the game's remaining flight time before it is turned into seconds.
    /// </summary>
    private const int PROJECTILE_BUFFER = 2;

    /// <summary>
    /// Horizontal plane at y = 0. Downward rays are cast onto it to drop points to that height.
    /// </summary>
    private static Plane targetPlane = new Plane(Vector3.up, Vector3.zero);
    public enum ImpactBone { FLIGHT_TARGET, TARGET, FX_ROOT, OBJECT_ROOT, TARGET_RADIUS }
    public enum ProjectileSpawnMode { SINGLE, ALL, SECONDARY }
    public enum ProjectileSource
    {
        PLAYER,

        ENEMY_CENTER_GROUND,
        ENEMY_CENTER_AIR,

        FRIENDLY_CENTER_GROUND,
        FRIENDLY_CENTER_AIR,

        ENEMY_IMPACT,
        ENEMY_TARGETBONE,
        ENEMY_FX_ROOT,

        FRIENDLY_KING_TOWER,
        ENEMY_KING_TOWER
    }

    public float Speed = 1;
    public float Time = 1;
    public string TargetArea = string.Empty;
    public bool advanceProjectileCounter = true;
    public float TrajectoryMultiplier = 1;
    public bool StopOnHit = true;
    public bool ClearPropOnHit = true;
    public Vector3 TargetOffset = Vector3.zero;
    public Vector3 ImpactOffset = Vector3.zero;
    public bool RunHitEvent = true;

    public bool useProjectileGameData = false;
    public bool useTeamColor = false;
    public int teamId = 0;

    public FXProjectileTest.ProjectileType projectileType;

    public float timeBasedTotalTime;

    public ImpactBone impactBone;
    public bool CalculateTrajectory = false;
    public bool UseImpactRotation = false;

    public ProjectileSpawnMode currentSpawnMode;

    public ProjectileSource projectileSource = ProjectileSource.PLAYER;

    public override void StartEvent()
    {
        //frame skip if HailSetup for performance
        if (ActorManager.Instance != null && ActorManager.Instance.IsFastUpdating)
        {
            // While the actor manager is fast updating, nothing is spawned and the projectile
            // index is not advanced.
            return;
        }
    
        if (parentTrack != null)
        {
            // Stays empty unless Setup.fromMenu is set. In that case no projectile spawns, but the
            // bone id is still refreshed and the index still advances.
            List<FXHitData> hitList = new List<FXHitData>();

            FXProjectileTrack track = parentTrack as FXProjectileTrack;
            
            // The track's container must be a Move; any other type makes this cast throw.
            Move tBase = (Move)parentTrack.parentContainer;
            FXHailCustomInfo customFXContainerInfo = tBase.CustomInfo as FXHailCustomInfo;
            
            if (Setup.fromMenu)
            {
                switch (currentSpawnMode)
                {
                    case ProjectileSpawnMode.ALL:
                    
                        hitList = tBase.targetList;
                        break;
                    case ProjectileSpawnMode.SINGLE:
                    case ProjectileSpawnMode.SECONDARY:
                    
                        //return non initialized if it does not have the track
                        int count = track.parentContainer.ProjectileIndex;
                        // An index past the last target ends the event before the index is
                        // advanced, so later events return here as well.
                        if (count >= 0 && count < tBase.targetList.Count)
                        {
                            hitList.Add(tBase.targetList[track.parentContainer.ProjectileIndex]);
                        }
                        else
                        {
                            return;
                        }
                        break;
                }

            }

            parentTrack.RefreshBoneId(tBase.targetEntity,parentTrack.transformInfo.attachmentBone);

            for (int i = 0; i < hitList.Count; i++)
            {
                
                if (hitList[i] == null || hitList[i].target == null)
                    continue;
                    
                switch (currentSpawnMode)
                {
                    case ProjectileSpawnMode.SECONDARY:
                        // SECONDARY spawns one projectile per secondary target of each hit. It
                        // passes no custom info, so game-data overrides do not apply.
                        for (int y = 0; y < hitList[i].secondaryTargetList.Count; y++)
                        {
                            ProcessProjectile(hitList[i], true, y);
                                
                        }
                        break;
                    default:
                        ProcessProjectile(hitList[i], false, -1, customFXContainerInfo);
                        break;
                }

            }

            #region PROJECTILE COUNTER HACK
            //hack to advance the projectile index
            if (advanceProjectileCounter)
            {
                // Advanced once per event no matter how many projectiles spawned, so successive
                // SINGLE events walk through targetList in order.
                track.parentContainer.AdvanceProjectileIndex();
            }
            #endregion
        }
    }

    public void ProcessProjectile(FXHitData hitData, bool secondary = false, int secondaryIndex = -1, FXHailCustomInfo customInfo = null)
    {
        if (hitData == null || hitData.target == null)
            return;

        //create a stand in object that will be the target for the projectile
        GameObject projectileInstance = new GameObject();
        projectileInstance.name = "Projectile";

        //override properties if they exist in the custom fx container extended info
        if (customInfo != null)
        {
            if (useProjectileGameData && customInfo.ProjectileTime >= 0)
            {
                // These assignments change the event's own fields, so they carry over into later
                // spawns, including ones without custom info.
                projectileType = FXProjectileTest.ProjectileType.TIME;
                // Remaining ticks minus the buffer, in seconds. For example, ProjectileTime 30
                // with TotalTicks 20 leaves 30 - 20 - 2 = 8 ticks, multiplied by
                // FRAMES_TO_SECONDS.
                timeBasedTotalTime = (customInfo.ProjectileTime - BELNEZA.Simulation.AISystem.Instance.TotalTicks - PROJECTILE_BUFFER) * AISystem.FRAMES_TO_SECONDS;
            }

            if (useTeamColor)
            {
                teamId = customInfo.TeamId;
            }
        }

        FXProjectileTest projectile = projectileInstance.AddComponent<FXProjectileTest>();
        
        FXProjectileTrack track = parentTrack as FXProjectileTrack;
        
        projectile.flightPrefab = track.flightProjectile;
        projectile.hitPrefab = track.hitProjectile;
        
        projectile.srcFX = parentTrack.parentContainer;

        // Starts from the position of the chosen target object, which the branches below may
        // replace.
        Vector3 target = (secondary ? hitData.secondaryTargetList[secondaryIndex] : hitData.target).transform.position;

        #region Floater Fix
        // When the track is attached at Object_Root, the target is dropped straight down onto y =
        // 0. A point already below the plane misses the raycast and is left unchanged.
        if (parentTrack.transformInfo.attachmentBone == "Object_Root")
        {
            Ray targetcast = new Ray(target, Vector3.down);

            float distance = 0;
            if (targetPlane.Raycast(targetcast, out distance))
            {
                target = targetcast.GetPoint(distance);
            }
        }
        #endregion

        FXProjectileTest.ProjectileInfo info = new FXProjectileTest.ProjectileInfo();



        GameObject genericTarget = hitData.target;
        GameObject genericImpact = genericTarget;

        if (secondary)
        {
            genericTarget = hitData.secondaryTargetList[secondaryIndex];
        }

        //ENEMIES or PLAYER TARGETTING Area
        //this is another section that could use precalced data if we're frame logic bound (only calcs hittable target offset)
        if (TargetArea == "target")
        {
            // Uses a child named target. The point becomes the bone position minus the rotated,
            // scaled offset. For example, an unrotated, unscaled bone at (5,0,0) with TargetOffset
            // (0,1,0) gives (5,-1,0).
            genericImpact = Utils.FindGameObject(TargetArea, genericTarget, false, true);

            if (genericImpact != null)
            {
                target = genericImpact.transform.position;
                target += target - genericImpact.transform.TransformPoint(TargetOffset);
            }
            else
            {
                // With no target bone, falls back to the object's own position and offset, and the
                // object becomes the impact.
                target = genericTarget.transform.position;

                genericImpact = genericTarget;
                target += target - genericImpact.transform.TransformPoint(TargetOffset);
            }
        }
        else if (TargetArea == "Object_Root")
        {
            // The offset is applied the same mirrored way, then the result is dropped onto y = 0.
            target += target - genericTarget.transform.TransformPoint(TargetOffset);

            Ray targetcast = new Ray(target, Vector3.down);

            float distance = 0;
            if (targetPlane.Raycast(targetcast, out distance))
            {
                target = targetcast.GetPoint(distance);
            }
        }
        else if (TargetArea == "Target_Radius")
        {
                // The point is placed on a circle around the target, on the side facing the
                // track's parent object, with radius equal to the bone's flat local distance, and
                // raised by the bone's world height. Example: target at the origin, parent at
                // (10,0,0), bone local position (0,2,3) at world height 2 gives (3,2,0).
                genericImpact = Utils.FindGameObject("target", genericTarget, false, true);

            if (genericImpact != null && track.transformInfo.parentObject != null)
            {
                

                Vector3 srcWPos = track.transformInfo.parentObject.transform.position - genericTarget.transform.position;
                    srcWPos.y = 0;
                    srcWPos.Normalize();
                
                Vector3 lockOnWPos = genericImpact.transform.position;
                //ignore y for now?
                    lockOnWPos.x = 0;
                    lockOnWPos.z = 0;
                    


                Vector3 lockOnLPos = genericImpact.transform.localPosition;
                //null y so it's in the radius sphere, which is at the hittable target's ground level
                    lockOnLPos.y = 0;



                //turn to face object since target is guaranteed to be in circle
                projectileInstance.transform.Rotate(0, Vector3.Angle(srcWPos, lockOnLPos), 0);

                target = lockOnLPos.magnitude * srcWPos + genericTarget.transform.position + lockOnWPos;
            }
        }
        else
        {
            // Default case: the same mirrored offset, taken relative to the target object itself.
            target += target - genericTarget.transform.TransformPoint(TargetOffset);
        }

        

        // The impact starts as the resolved target, but it is only read inside the switch below;
        // info.impact gets a transform, which the switch places at this vector where it applies.
        Vector3 impact = target;

        // Falls back to the projectile object only when Target_Radius found no bone. In every
        // other branch genericImpact is set by this point.
        Transform impactTransform = projectileInstance.transform;

        if (genericImpact != null)
        {
            impactTransform = genericImpact.transform;
        }

        switch (impactBone)
        {
            // TARGET moves the projectile object to the target bone plus TargetOffset in world
            // space (not mirrored) and makes it the impact. With no bone, genericImpact becomes
            // null and the check below ends the spawn.
            case ImpactBone.TARGET:
                genericImpact = Utils.FindGameObject("target", genericTarget, false, true);
                if (genericImpact != null)
                {
                    impact = genericImpact.transform.position;
                    impact += TargetOffset;
                    impactTransform = projectileInstance.transform;
                    impactTransform.position = impact;
                }
                break;

            case ImpactBone.FX_ROOT:
                // FX_ROOT ends the spawn when the target has no fx_Root child.
                genericImpact = Utils.FindGameObject("fx_Root", genericTarget, false, true);
                if (genericImpact == null)
                    return;

                impact = genericImpact.transform.position;
                impact += TargetOffset;
                impactTransform = projectileInstance.transform;
                impactTransform.position = impact;
                break;

            case ImpactBone.OBJECT_ROOT:
                genericImpact = genericTarget;

                // OBJECT_ROOT drops the target object's position onto y = 0, and keeps the
                // position unchanged when the ray misses.
                Ray impactCast = new Ray(genericTarget.transform.position, Vector3.down);

                float impactDist = 0;
                if (targetPlane.Raycast(impactCast, out impactDist))
                {
                    impact = impactCast.GetPoint(impactDist);
                }
                else
                {
                    impact = genericImpact.transform.position;
                }

                impact += TargetOffset;
                impactTransform = projectileInstance.transform;
                impactTransform.position = impact;
                break;

            case ImpactBone.TARGET_RADIUS:
                // TARGET_RADIUS repeats the circle placement on the projectile object, then uses
                // the target bone's own transform as the impact and sets useImpactRadius.
                genericImpact = Utils.FindGameObject("target", genericTarget, false, true);
                if (genericImpact != null && track.transformInfo.parentObject != null)
                {
                    Vector3 srcWPos = track.transformInfo.parentObject.transform.position - genericTarget.transform.position;
                    srcWPos.y = 0;
                    srcWPos.Normalize();

                    Vector3 lockOnWPos = genericImpact.transform.position;
                    //ignore y for now?
                    lockOnWPos.x = 0;
                    lockOnWPos.z = 0;



                    Vector3 lockOnLPos = genericImpact.transform.localPosition;
                    //null y so it's in the radius sphere, which is at the hittable target's ground level
                    lockOnLPos.y = 0;



                    //turn to face object since target is guaranteed to be in circle
                    projectileInstance.transform.Rotate(0, Vector3.Angle(srcWPos, lockOnLPos), 0);

                    projectileInstance.transform.position  = lockOnLPos.magnitude * srcWPos + genericTarget.transform.position + lockOnWPos;

                    impactTransform = projectileInstance.transform;
                    impactTransform = genericImpact.transform;

                    info.useImpactRadius = true;

                }
                break;
        }

        //as one last failsafes
        if (genericImpact == null)
            return;

        #region PROJECTILE with parent

        // Without a parent object, the start point stays at the world origin.
        Vector3 src = Vector3.zero;
        
        if (track.transformInfo.parentObject != null)
        {
            GameObject sourceController = null;

            // Each source picks an object whose space turns the track's local position into the
            // world start point. Bone lookups fall back to the hit target when the bone is
            // missing.
            switch (projectileSource)
            {
                case ProjectileSource.PLAYER:
                    sourceController = track.transformInfo.parentObject; 
                    break;

                case ProjectileSource.ENEMY_FX_ROOT:
                    sourceController = Utils.FindGameObject("fx_Root", hitData.target, false, true);

                    if (sourceController == null)
                    {
                        sourceController = hitData.target;
                    }
                    break;

                case ProjectileSource.ENEMY_TARGETBONE:
                    sourceController = Utils.FindGameObject("target", hitData.target, false, true);

                    if (sourceController == null)
                    {
                        sourceController = hitData.target;
                    }
                    break;

                case ProjectileSource.ENEMY_IMPACT:
                    sourceController = hitData.target;
                    break;

                case ProjectileSource.ENEMY_CENTER_GROUND:
                    sourceController = GameObject.Find(FXGlobals.MOVELAYOUTID + "/stage0/enemy_center_ground");
                    break;

                case ProjectileSource.ENEMY_CENTER_AIR:
                    sourceController = GameObject.Find(FXGlobals.MOVELAYOUTID + "/stage0/enemy_center_air");
                    break;

                case ProjectileSource.FRIENDLY_CENTER_GROUND:
                    sourceController = GameObject.Find(FXGlobals.MOVELAYOUTID + "/stage0/friendly_center_ground");
                    break;

                case ProjectileSource.FRIENDLY_CENTER_AIR:
                    sourceController = GameObject.Find(FXGlobals.MOVELAYOUTID + "/stage0/friendly_center_air");
                    break;

                case ProjectileSource.FRIENDLY_KING_TOWER:
                    if (Setup.fromMenu)
                    {
                        // Slots are taken as 0 and 1, so 1 - slot picks the other side. For
                        // example, a target in slot 0 uses the tower of slot 1.
                        int friendlySlot = 1 - hitData.target.GetComponent<HailActor>().Agent.Registers.Slot;

                        HailActor friendlyActor = ActorManager.Instance.GetKingTowerActor(friendlySlot);
                        if (friendlyActor != null)
                        {
                            sourceController = friendlyActor.gameObject;
                        }
                    }
                    else sourceController = GameObject.Find(FXGlobals.MOVELAYOUTID + "/stage0/friendly_king_tower");
                    
                    break;

                case ProjectileSource.ENEMY_KING_TOWER:
                    if (Setup.fromMenu)
                    {
                        int enemySlot = hitData.target.GetComponent<HailActor>().Agent.Registers.Slot;

                        HailActor enemyActor = ActorManager.Instance.GetKingTowerActor(enemySlot);
                        if (enemyActor != null)
                        {
                            sourceController = enemyActor.gameObject;
                        }
                    }
                    else sourceController = GameObject.Find(FXGlobals.MOVELAYOUTID + "/stage0/enemy_king_tower");
                    
                    break;
            }

            // The chosen object must exist at this point. A failed scene lookup or a missing tower
            // actor leaves it null, and this access throws.
            src = sourceController.transform.TransformPoint(track.transformInfo.position);
        }
        #endregion

        if (Setup.fromMenu && hitData.target != null)
        {
            HailActor targetActor = hitData.target.GetComponent<HailActor>();
            if (targetActor != null && targetActor.Agent != null)
            {
                // Stores half of the target's SplashDiameter as the splash range.
                info.splashDamageRange = targetActor.Agent.Registers.Data.SplashDiameter / 2;
            }
        }

        info.src = src;
        info.stopOnHit = StopOnHit;
        info.calculateTrajectory = CalculateTrajectory;
        info.trajectoryMultiplier = TrajectoryMultiplier;
        info.clearPropsOnHit = ClearPropOnHit;
        info.executehitEvent = RunHitEvent;
        info.speed = Speed;
        info.target = target;
        info.pType = projectileType;
        info.timeBasedTotalTime = timeBasedTotalTime;
        info.hitData = hitData;
        info.secondaryTargetIndex = secondaryIndex;
        info.useImpactOrientation = UseImpactRotation;
        info.impact = impactTransform;
        info.impactOffset = ImpactOffset;
        info.useTeamColor = useTeamColor;
        info.teamId = teamId;

        projectile.Initialize(info);
    }
}
