/*
 * Moves a projectile FX from a source point to a target and then plays a hit FX at the impact
 * point. Initialize reads a ProjectileInfo and sets the flight time from distance and speed, or
 * from a fixed time. It then starts a flight FXProjectile taken from FXPoolManager or
 * instantiated. Each Refresh places the flight on a straight or arced path; at totalTime the
 * flight stops, the source Move is told and the hit FX starts. When the hit FX finishes, both FX
 * run out, this GameObject destroys itself, and OnDestroy returns the instances to the pool.
 */
using UnityEngine;

using Hail.UI;

[ExecuteInEditMode]
public class FXProjectileTest : MonoBehaviour {
    /// <summary>
    /// Used in the arc formula; paired with initialUpVelocity of -9.8 times half the flight time,
    /// it makes the arc start and end at height zero.
    /// </summary>
    private static Vector3 gravity = new Vector3(0, -9.8f, 0);

    public FXProjectileTest.ProjectileType projectileType = FXProjectileTest.ProjectileType.DISTANCE;

    public GameObject flightPrefab;
    public GameObject hitPrefab;

    public FXBase srcFX;



    bool calculateTrajectory = false;
    float trajectoryMultiplier = 1.0f; // larger increases arc height

    /// <summary>
    /// When set, the flight object stops moving once it has arrived; otherwise Refresh keeps
    /// placing it on the clamped end point.
    /// </summary>
    bool stopFlightProjectileOnHit;
	bool clearAnyPropsOnHit;

    bool runHitEvent = true;

    float speed = 1;

    /// <summary>
    /// Set only when Initialize finds an FXProjectile on the flight object; until then Refresh
    /// returns immediately.
    /// </summary>
    bool isReady = false;

    Vector3 srcPos = Vector3.zero;

	bool useImpactRadius = false;

    Vector3 targetPos = Vector3.zero;
    Vector3 impactPos = Vector3.zero;


    Vector3 _flightTarget = Vector3.zero;
    /// <summary>
    /// Set in Initialize to (0, -9.8 * totalTime / 2, 0); see CalculateFlightProjectilePosition.
    /// </summary>
    Vector3 initialUpVelocity = Vector3.zero;

    Vector3 direction = Vector3.one;

    Transform impact = null;

    /// <summary>
    /// Seconds since the flight started, clamped to totalTime at the start of each Refresh.
    /// </summary>
    float currentTime = 0;
    float totalTime = 0;

    /// <summary>
    /// True until the flight reaches totalTime; afterwards Refresh drives the hit FX instead.
    /// </summary>
    bool inFlight = true;

    FXProjectile flightInstance;
    FXProjectile hitInstance;

    /// <summary>
    /// Empty object placed at the impact point as the hit FX's target, taken from the "hitentity"
    /// pool or created.
    /// </summary>
    GameObject hitEntity;
    GameObject targetEntity;

    int targetID = 0;

    /// <summary>
    /// Set once the hit FX has finished; from then on Refresh only winds both FX down.
    /// </summary>
    bool shutdownInProgress = false;

    //TEAM STUFF
    bool useTeamColor = false;
    int teamId = 0;

    /// <summary>
    /// Index into the hit data's secondary target list; -1 means the primary target.
    /// </summary>
    int secondaryTargetID = -1;

    /// <summary>
    /// Settings handed to Initialize; impact and hitData must be set, since Initialize reads
    /// impact.position and hitData.target without checks.
    /// </summary>
    public class ProjectileInfo
    {
        public Vector3 src = Vector3.zero;
        public Vector3 target = Vector3.zero;
        public Vector3 impactOffset = Vector3.zero;

        /// <summary>
        /// -1 keeps hitData.target; any other value picks hitData.secondaryTargetList at that
        /// index.
        /// </summary>
        public int secondaryTargetIndex = -1;

        public Transform impact;
        public FXHitData hitData;

        public float speed = 1;

        public bool stopOnHit = true;

        public float trajectoryMultiplier = 1; // larger increases arc height

        public bool clearPropsOnHit = true;

        public FXProjectileTest.ProjectileType pType = FXProjectileTest.ProjectileType.DISTANCE;
        /// <summary>
        /// Flight time in seconds for TIME projectiles; DISTANCE projectiles ignore it.
        /// </summary>
        public float timeBasedTotalTime = -1;

        //MAKE SURE WE DONT DEADLOOP ON STATUS FX CREATION
        public bool executehitEvent = true;

        public bool calculateTrajectory = false;

        public float splashDamageRange = 0;

        public GameObject listener = null;

        public bool useImpactOrientation = false;

		public bool useImpactRadius=false;

        public bool useTeamColor = false;
        public int teamId = 0;

    }

    /// <summary>
    /// DISTANCE derives the flight time from distance over speed; TIME uses
    /// ProjectileInfo.timeBasedTotalTime.
    /// </summary>
    public enum ProjectileType
    {
        DISTANCE,
        TIME,
    }

    public void OnDestroy()
    {
        // Only menu-started projectiles registered with the tick manager in Initialize, so only
        // they unregister.
        if (Setup.fromMenu)
        {
            HailTickManager.Instance.UnregisterTickUpdate(UpdateTicks);
        }

        Move move = this.srcFX as Move;

        if (!FXManager.usePooling) {
            // Without pooling, the instances are destroyed only when the projectile was started
            // from the menu.
            if (flightInstance && Setup.fromMenu) { Destroy(flightInstance.gameObject); }

            if ( hitInstance && Setup.fromMenu ) {
                Destroy(hitInstance.gameObject);

                //Destroy the FX GameObject not the FXProjectileTest object
                Destroy(hitEntity);
            }
        }
        else if (FXManager.usePooling && FXPoolManager.Instance != null)
        {
            if (flightInstance != null)
            {
                //Add the flightInstance back to the pool
                FXPoolManager.Instance.Release(flightInstance.gameObject);
                // Release deactivates the object and returns it to its stack by name; the FX's own
                // assets are freed separately.
                flightInstance.GetComponent<FXProjectile>().DestroyAssets();
            }

            if (hitInstance != null)
            {
                //Add the hitInstance back to the pool
                FXPoolManager.Instance.Release(hitInstance.gameObject);
                hitInstance.GetComponent<FXProjectile>().DestroyAssets();
                if (hitEntity)
                    FXPoolManager.Instance.Release(hitEntity);
            }
        }
    }

    public void Initialize(FXProjectileTest.ProjectileInfo pInfo)
    {
        // The whole setup is skipped during fast updates, so isReady stays false and Refresh does
        // nothing for this object.
        if (ActorManager.Instance != null && ActorManager.Instance.IsFastUpdating) { return; }

        if (Setup.fromMenu)
        {
            HailTickManager.Instance.RegisterTickUpdate(UpdateTicks);
        }

        srcPos = pInfo.src;

        useTeamColor = pInfo.useTeamColor;
        teamId = pInfo.teamId;


        calculateTrajectory = pInfo.calculateTrajectory;
        trajectoryMultiplier = pInfo.trajectoryMultiplier;

        stopFlightProjectileOnHit = pInfo.stopOnHit;

        clearAnyPropsOnHit = pInfo.clearPropsOnHit;

        runHitEvent = pInfo.executehitEvent;

        useImpactRadius = pInfo.useImpactRadius;

        impact = pInfo.impact;

        targetEntity = pInfo.hitData.target;
            
        targetID = pInfo.hitData.HitID;
        

        projectileType = pInfo.pType;
        secondaryTargetID = pInfo.secondaryTargetIndex;

        if (secondaryTargetID != -1)
        {
            // The secondary target replaces the primary one as the hit target.
            targetEntity = pInfo.hitData.secondaryTargetList[secondaryTargetID];
        }

        //rotate
        Vector3 targetDirection = pInfo.target - pInfo.src;

        if (pInfo.useImpactOrientation)
        {
            // Impact orientation needs pInfo.impact; otherwise the object faces along the line
            // from source to target.
            this.transform.rotation = pInfo.impact.rotation;
        }
        else
        {
            this.transform.rotation = Quaternion.LookRotation(targetDirection);
        }



        if (FXManager.usePooling)
        {
            hitEntity = FXPoolManager.Instance.Get("hitentity");
        }
        else {
            hitEntity = new GameObject();
            hitEntity.name = "hit_" + targetEntity.name;
        }

        targetPos = pInfo.target;
        impactPos = pInfo.impact.position + pInfo.impactOffset;

        speed = pInfo.speed;

        // Example: a source and target 10 units apart at speed 5 give a totalTime of 2 seconds.
        totalTime = Vector3.Distance(targetPos, srcPos) / speed;

        if (projectileType == FXProjectileTest.ProjectileType.TIME)
        {
            totalTime = pInfo.timeBasedTotalTime;
        }

        // For a totalTime of 2 this is (0, -9.8, 0); see the arc formula below.
        initialUpVelocity = new Vector3(0, -9.8f * (totalTime / 2.0f), 0);

        GameObject flightInst = null;

        //CREATING A FAKE PROJ FOR IFELSE REASONS
        if (flightPrefab == null) {
            if (FXManager.usePooling) {

                flightInst = FXPoolManager.Instance.Get("basic_projectile");
                // Renamed to the pool id so that Release, which looks up the stack by name, finds
                // the "basic_projectile" stack.
                flightInst.name = "basic_projectile";

                // A pooled object may already carry the component from an earlier use, so it is
                // added only when missing.
                if (flightInst.GetComponent<FXProjectile> () == null) {
                    flightInst.AddComponent<FXProjectile> ();
                }

            } else {

                flightInst = new GameObject ();
                flightInst.name = "basic_projectile_nonpooled";

                flightInst.AddComponent<FXProjectile>();
            }

            flightInst.transform.position = srcPos;

            flightInst.transform.rotation = this.transform.rotation;
        }
        else {


            if (FXManager.usePooling) {
                flightInst = FXPoolManager.Instance.Get (flightPrefab);
                // Keeps the name equal to the pool id, since Get(prefab) without an override pools
                // under the prefab name.
                flightInst.name = flightPrefab.name;
                flightInst.transform.position = srcPos;
                flightInst.transform.rotation = this.transform.rotation;
            } else {
                flightInst = GameObject.Instantiate (flightPrefab, srcPos, this.transform.rotation);
            }

            if (pInfo.useTeamColor)
            {
                MaterialOverrideMixer.SetTeam(flightInst, pInfo.teamId);
            }
        }

        // If the flight object has no FXProjectile, the rest of setup is skipped and isReady stays
        // false.
        flightInstance = flightInst.GetComponent<FXProjectile>();

        if (flightInstance != null)
        {
            if (flightPrefab != null)
            {
                flightInstance.name = flightPrefab.name;
            }

            if (pInfo.listener != null) {
                flightInstance.RegisterListener (pInfo.listener);
            }

			currentTime = 0;

            // SerializeIn receives the object's name, which was set to the prefab name just above.
            flightInstance.SerializeIn(flightInstance.name);

            flightInstance.transform.position = srcPos;

            flightInstance.transform.rotation = this.transform.rotation;
            flightInstance.FXPropCreatedCallback = this.srcFX.FXPropCreatedCallback;

            flightInstance.InitializeAssets(0);

            // The flight tracks attach to the flight object itself, so they move with it.
            flightInstance.SetTarget(flightInstance.gameObject);

            flightInstance.FXECStart = this.srcFX.FXECStart;

            // SetFXState(PLAYING) copies this value into fxLength, so HasFinished reports
            // unfinished until the flight time has passed.
            flightInstance.projectileLength = totalTime;


            //custom attribute here
            for (int i = 0; i < flightInstance.fxTrackList.Count; ++i)
            {
                if (flightInstance.fxTrackList[i].PrefabInstance != null)
                {

                    // Splash components are found on the track prefab instances after
                    // InitializeAssets and receive the flight transform, the target point, the
                    // flight time and the splash range.
                    FXHailParticleSplash fxSplash = flightInstance.fxTrackList[i].PrefabInstance.GetComponent<FXHailParticleSplash>();

                    if (fxSplash != null)
                    {
                        fxSplash.Initialize(flightInstance.transform, targetPos, totalTime, pInfo.splashDamageRange);

                    }
                }
            }

            flightInstance.SetFXState(FXBase.FXState.PLAYING);

            isReady = true;
        }

        Move move = this.srcFX as Move;

        if (move != null && flightInstance != null)
        {
            move.ProjectileCreated();
        }

        // Places the flight at its start position at once instead of waiting for the first tick.
        Refresh(0.0f);


    }

    public Vector3 CalculateFlightProjectilePosition(float t)
    {
        // A zero flight time skips the division and puts the projectile at the target.
        if (totalTime == 0) { return targetPos; }

        Vector3 trajectory = Vector3.Lerp(srcPos, targetPos, t / totalTime);

        if (calculateTrajectory)
        {
            if (t >= totalTime)
            {

                return targetPos;
            }

            // The vertical offset is v*t - 0.5*g*t^2, and with v = -4.9*T this equals -4.9*t*(T -
            // t). Example: T=2 and t=1 give -9.8 + 4.9 = -4.9, and subtracting it raises the point
            // by 4.9 times trajectoryMultiplier. At t=0 and t=T the offset is 0.
            Vector3 trajectoryYPos = (initialUpVelocity * t) - (0.5f * gravity * (t * t));

            trajectory -= (trajectoryYPos * trajectoryMultiplier);
        }

        return trajectory;
    }
    
	public void Refresh(float dt)
    {
        
        if (!isReady)
            return;

        // Clamping keeps later positions on the end point of the path after arrival.
        if (currentTime >= totalTime)
        {
            currentTime = totalTime;
        }

        // True when the flight does not stop on hit or is still flying; TIME projectiles are
        // placed further down instead.
        if (!stopFlightProjectileOnHit || (inFlight && stopFlightProjectileOnHit))
            if (projectileType == ProjectileType.DISTANCE) {
                flightInstance.transform.position = CalculateFlightProjectilePosition (currentTime);

                if (calculateTrajectory) {
                    // Looks 0.1 seconds ahead on the path to face the direction of travel; past
                    // the end, this point is the target.
                    Vector3 trajectoryCalc = CalculateFlightProjectilePosition (currentTime + 0.1f);

                    flightInstance.transform.LookAt (trajectoryCalc);
                }
            }



        // During shutdown both FX only run out; once both report finished the GameObject is
        // destroyed, which triggers OnDestroy.
        if (shutdownInProgress)
        {
            hitInstance.UpdateState(dt);
            flightInstance.UpdateState(dt);

            if (hitInstance.HasFinished() && flightInstance.HasFinished())
            {
                GameObject.Destroy(this.gameObject);
                return;
            }
            else
            {
                currentTime += dt;
            }
            return;
        }

        if (inFlight)
        {
            if (projectileType == ProjectileType.TIME)
            {
                if (flightInstance != null)
                {
                    // With a flight time at or below Mathf.Epsilon, this object itself is moved to
                    // the target instead of the flight.
                    if (totalTime > Mathf.Epsilon)
                    {

                        flightInstance.transform.position = CalculateFlightProjectilePosition(currentTime);
                        
						if (calculateTrajectory)
						{
							Vector3 trajectoryCalc = CalculateFlightProjectilePosition(currentTime + 0.1f);
							flightInstance.transform.LookAt(trajectoryCalc);
						}
						
					}
					else
					{
						transform.position = targetPos;
					}
				}
			}
			else
			{
				// For DISTANCE projectiles this object's own transform follows the straight line;
				// the flight object was placed above.
				transform.position = Vector3.Lerp(srcPos, targetPos, currentTime / totalTime);
			}

            // Arrival runs only once, because inFlight is cleared below and later ticks take the
            // hit branch.
            if (currentTime >= totalTime)
            {

				if (clearAnyPropsOnHit)
				{
					flightInstance.ClearInstances(typeof(FXPropTrack));
				}

                flightInstance.Stop();
                inFlight = false;

                if (srcFX != null)
                {
                    Move move = this.srcFX as Move;

                    if (move != null)
                    {
                        move.ProjectileDestroyed();
                    }
                }


                if (hitPrefab != null)
                {
                    GameObject hitInst = null;

                    if (FXManager.usePooling)
                    {
                        hitInst = FXPoolManager.Instance.Get(hitPrefab);
                    }
                    else { 
                        hitInst = GameObject.Instantiate(hitPrefab);
                    }

                    hitInst.name = hitPrefab.name;

                    if (useImpactRadius && impact != null)
                    {

                        // The impact point is turned toward the source: its horizontal distance
                        // from its parent is laid along the flat direction from parent to source,
                        // and its local height is kept. Example: a parent at the origin, local
                        // position (3, 1, 4) and source (0, 0, 10) give direction (0, 0, 1) and
                        // impactPos (0, 1, 5).
                        Vector3 dir = srcPos - impact.parent.position;
                        dir.y = 0;
                        dir.Normalize();

                        Vector3 local = impact.localPosition;
                        local.x = 0;
                        local.z = 0;

                        Vector3 local2 = impact.localPosition;
                        local2.y = 0;

                        impactPos = (local2.magnitude * dir) + impact.parent.position + local;
                    }

                    hitInst.transform.position = impactPos;
                    hitInst.transform.localRotation = this.flightInstance.transform.localRotation;

                    //Moving hitentity
                    hitEntity.transform.position = impactPos;
                    hitEntity.transform.localRotation = this.flightInstance.transform.localRotation;

                    hitInstance = hitInst.GetComponent<FXProjectile>();

                    hitInstance.SerializeIn(hitInst.name);
                    hitInstance.InitializeAssets(0);
                    hitInstance.FXECStart = this.srcFX.FXECStart;

                    // The hit FX's tracks attach to hitEntity at the impact point, and the struck
                    // target is passed as user data.
                    hitInstance.SetTarget(hitEntity,targetEntity);

                    hitInstance.SetFXState(FXBase.FXState.PLAYING);
                }

            }

        }
        else if (hitInstance != null)
        {
            hitInstance.UpdateState(dt);
            //when all the FX in the hit finished, start shutting down

            if (hitInstance.HasFinished())
            {
                // Shutdown starts only after the hit FX has finished; the flight FX is then
                // awaited as well.
                shutdownInProgress = true;
            }
        }

        // The flight FX keeps updating after arrival so its tracks can wind down.
        flightInstance.UpdateState(dt);

        currentTime += dt;

    }

    public void UpdateTicks(float dt)
    {
        // Ticks run only in play mode and only for projectiles started from the menu.
        if (Application.isPlaying && Setup.fromMenu)
        {
            Refresh(dt);
        }

    }
}
