/*
 * Moves a GameObject every LateUpdate according to an FXTransformInfo. Initialize copies the info
 * and resets the timers. Refresh then adds Time.deltaTime, turns the elapsed time into a 0 to 1
 * fraction of timeLength for the curves, and calls TransformUpdate. TransformUpdate places the
 * object relative to parentObject and applies the axis locks, world overrides, facing, rotation
 * velocity and scale. Nothing moves until Initialize sets isReady, and nothing moves while
 * parentObject is unset.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
[Serializable]
[ExecuteInEditMode]
public class FXTransform : MonoBehaviour
{
    /// <summary>
    /// Saved both by Unity and by Json.NET under the short property names. Fields marked
    /// NonSerialized and JsonIgnore are set only at runtime.
    /// </summary>
    [Serializable]
    public class FXTransformInfo
    {
        [JsonPropertyAttribute( PropertyName = "pos")]
        public Vector3 position = Vector3.zero;
        [JsonPropertyAttribute( PropertyName = "rot")]
        public Vector3 rotation = Vector3.zero;
        [JsonPropertyAttribute( PropertyName = "scale")]
        public Vector3 scale = Vector3.one;

        [JsonPropertyAttribute( PropertyName = "use_pos_multiplier")]
        public bool use_position_multiplier = false;
        [JsonPropertyAttribute( PropertyName = "pos_offset")]
        public Vector3 position_offset = Vector3.zero;
        [JsonPropertyAttribute( PropertyName = "camerafacing_offset")]
        public float camerafacing_offset = 0f;
        /// <summary>
        /// Used only when use_position_multiplier is set; it scales position_offset over the
        /// normalized time.
        /// </summary>
        [JsonPropertyAttribute( PropertyName = "pos_multiplier")]
        public AnimationCurve position_multiplier = AnimationCurve.Linear( 0f, 1f, 1f, 1f );

        [JsonPropertyAttribute( PropertyName = "lxp")]
        public bool lockXPosition;
        [JsonPropertyAttribute( PropertyName = "lyp")]
        public bool lockYPosition;
        [JsonPropertyAttribute( PropertyName = "lzp")]
        public bool lockZPosition;

        [JsonPropertyAttribute( PropertyName = "gxp")]
        public bool worldXPosition;
        [JsonPropertyAttribute( PropertyName = "gyp")]
        public bool worldYPosition;
        [JsonPropertyAttribute( PropertyName = "gzp")]
        public bool worldZPosition;
        
        [JsonPropertyAttribute( PropertyName = "lxr")]
        public bool lockXRotation;
        [JsonPropertyAttribute( PropertyName = "lyr")]
        public bool lockYRotation;
        /// <summary>
        /// The JSON key is "lyz", and renaming it changes the key that is read and written.
        /// </summary>
        [JsonPropertyAttribute( PropertyName = "lyz")]
        public bool lockZRotation;
        
        [JsonPropertyAttribute( PropertyName = "localrvel")]
        public Vector3 local_rotation_velocity = Vector3.zero;
        [JsonPropertyAttribute( PropertyName = "rvel")]
        public Vector3 rotation_velocity = Vector3.zero;
        [JsonPropertyAttribute (PropertyName = "allow_rot_vel")]
        public bool useRotationVelocity = false;

        [JsonPropertyAttribute( PropertyName = "localrvel_multiplier")]
        public AnimationCurve local_rotation_multiplier = AnimationCurve.Linear( 0f, 1f, 1f, 1f );
        [JsonPropertyAttribute( PropertyName = "rvel_mult")]
        public AnimationCurve rotation_velocity_multiplier = AnimationCurve.Linear( 0f, 1f, 1f, 1f );
        [JsonPropertyAttribute( PropertyName = "roffset")]
        public Vector3 rotation_offset = Vector3.zero;
        [JsonPropertyAttribute( PropertyName = "roffset_multiplier")]
        public AnimationCurve rotation_offset_multiplier = AnimationCurve.Linear( 0f, 1f, 1f, 1f );

        [JsonPropertyAttribute( PropertyName = "world")]
        public bool isWorld = false;
        [JsonPropertyAttribute( PropertyName = "inheritScale")]
        public bool inheritScale = false;
        [JsonPropertyAttribute( PropertyName = "bone")]
        public string attachmentBone = String.Empty;

        //Local members
        [NonSerialized]
        [JsonIgnore]
        public GameObject parentObject;
        [NonSerialized]
        [JsonIgnore]
        public TransformTarget targetEnum = TransformTarget.NONE;
        [NonSerialized]
        [JsonIgnore]
        public Transform targetTransform;
        [NonSerialized]
        [JsonIgnore]
        public bool autoScale;
        [NonSerialized]
        [JsonIgnore]
        public float scaleOffset = 0;
        /// <summary>
        /// Refresh clamps currentTime to the range 0 to timeLength and divides by timeLength, so
        /// the value must be positive for the normalized time to move from 0 to 1.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public float timeLength = -1f;

        /// <summary>
        /// A parameterless constructor lets serializers create the object before they fill its
        /// fields.
        /// </summary>
        public FXTransformInfo() {}

        public FXTransformInfo( FXTransformInfo src )
        {
            SetInfo( src );
        }

        /// <summary>
        /// The Vector3 and bool values are copied. The AnimationCurve is a class, so the source and
        /// the copy share the same curve.
        /// </summary>
        public void SetInfo( FXTransformInfo src )
        {
            position = src.position;
            rotation = src.rotation;
            scale = src.scale;
            use_position_multiplier = src.use_position_multiplier;
            position_offset = src.position_offset;
            camerafacing_offset = src.camerafacing_offset;

            position_multiplier = src.position_multiplier;

            lockXPosition = src.lockXPosition;
            lockYPosition = src.lockYPosition;
            lockZPosition = src.lockZPosition;

            lockXRotation = src.lockXRotation;
            lockYRotation = src.lockYRotation;
            lockZRotation = src.lockZRotation;

            isWorld = src.isWorld;
            // The runtime parent is carried over as well, so the copy is placed against the same
            // object.
            parentObject = src.parentObject;
        }
    }
    public FXTransformInfo transformInfo;
    /// <summary>
    /// NONE keeps only the parent rotation, CAMERAFACING turns toward Camera.main, and TARGET turns
    /// toward targetTransform.
    /// </summary>
    public enum TransformTarget
    {
        NONE = 0, 
        CAMERAFACING,
        TARGET
    }

    // Local physical transform properties
    protected bool              isReady     = false;
    /// <summary>
    /// While this is false, the next placement records initialPosition, which the position locks
    /// hold to afterwards.
    /// </summary>
    protected bool              hasInitialized = false;
    protected Vector3           initialPosition = Vector3.zero;
    /// <summary>
    /// Set by CheckLock. The locked rotation axes take their angles from this value, and it stays
    /// identity until CheckLock runs.
    /// </summary>
    protected Quaternion        lockRotation = Quaternion.identity;

    protected float currentTime;
    protected float normalizedTime;
    protected float normalizedRotationTime;

    private float deltaTime;
    private float lastTime;

    //Local settings
    public void Initialize(FXTransformInfo pInfo)
    {
        // Resets the timers before the new info arrives, so the curves start again at time 0.
        Clear();

        transformInfo = new FXTransformInfo(pInfo);

        isReady        = true;
        // Makes the next TransformUpdate record a fresh initialPosition.
        hasInitialized = false;
    }
    
    /// <summary>
    /// Records the parent's world rotation, or identity if there is no parent, for the locked
    /// rotation axes. It then calls Refresh so the result shows at once, which also moves time
    /// forward by one Time.deltaTime.
    /// </summary>
    public void CheckLock()
    {
        Quaternion r = Quaternion.identity;

        if( transformInfo.parentObject )
        {
            r = transformInfo.parentObject.transform.rotation;
        }

        lockRotation = r;
        Refresh();
    }

    public void Clear()
    {
        currentTime = 0f;
        normalizedTime = 0f;
        normalizedRotationTime = 0f;
        lastTime = deltaTime;
    }

    /// <summary>
    /// Runs after Update, so any parent movement from this frame is already in place.
    /// </summary>
    public void LateUpdate()
    {
        Refresh();
    }

    public void Refresh()
    {
        if( !isReady )
            return;

        // For example, with timeLength 2, 0.5 seconds of frames give currentTime 0.5 and
        // normalizedTime 0.25.
        currentTime += Time.deltaTime;
        currentTime = Mathf.Clamp( currentTime, 0f, transformInfo.timeLength );

        normalizedTime = currentTime / transformInfo.timeLength ;
        normalizedTime = Mathf.Clamp( normalizedTime, 0f, 1f );

        TransformUpdate();
    }

    /// <summary>
    /// Spins the given rotation by local_rotation_velocity degrees per second, scaled by its curve
    /// and by the elapsed time. For example, (0,90,0) with a curve value of 1 after 2 seconds adds
    /// a 180 degree turn about Y. It also adds an orbit offset: rotation_offset, scaled by its
    /// curve, is rotated by rotation_velocity times its curve times the elapsed time.
    /// TransformUpdate rewrites the position earlier in the same call, so this offset does not
    /// build up from frame to frame.
    /// </summary>
    protected Quaternion ProcessRotationVelocity(Quaternion locRotation)
    {
        if( !transformInfo.useRotationVelocity )
        {
            return locRotation;
        }
        
        bool hasValidLenght = true;
        if( transformInfo.timeLength < 0f || float.IsNaN( transformInfo.timeLength ) )
        {
            hasValidLenght = false;
        }

        //If rot vel is set, it overrides the curves
        if( transformInfo.useRotationVelocity || hasValidLenght )
        {
            float multiplier = transformInfo.local_rotation_multiplier.Evaluate( normalizedTime );
            locRotation *= Quaternion.Euler( transformInfo.local_rotation_velocity * multiplier * currentTime ); // rotation is the idle rotation
            
            float velocityMultiplier = transformInfo.rotation_velocity_multiplier.Evaluate( normalizedTime );
            float offsetMultiplier = transformInfo.rotation_offset_multiplier.Evaluate( normalizedTime );
            Vector3 offset = Quaternion.Euler( transformInfo.rotation_velocity * velocityMultiplier * currentTime ) * (transformInfo.rotation_offset * offsetMultiplier);
            
            transform.localPosition += offset;
        }

        return locRotation;
    }

    /// <summary>
    /// The steps run in this order: place the object from the parent, lock the position axes to the
    /// first placement, lock the chosen rotation axes, apply the world-axis overrides, then set
    /// facing, rotation and scale. Later steps overwrite earlier ones on the same axis.
    /// </summary>
    public virtual void TransformUpdate()
    {
        if( !isReady )
            return;

        Quaternion target = Quaternion.identity;

        if( transformInfo.parentObject )
        {
            target = transformInfo.parentObject.transform.rotation;

            // This point is in the parent's local space. For example, with the parent at (10,0,0),
            // no rotation, unit scale, position (0,1,0), offset (0,0,2) and a curve value of 0.5,
            // tPosition is (0,1,1) and the world result is (10,1,1).
            Vector3 tPosition = transformInfo.position;

            // Add offset
            if ( transformInfo.use_position_multiplier )
                tPosition += transformInfo.position_offset * transformInfo.position_multiplier.Evaluate( normalizedTime );

            transform.position  = transformInfo.parentObject.transform.TransformPoint( tPosition );

            if( !hasInitialized )
            {
                initialPosition = transform.position;
            }

            hasInitialized = true;
        }
        else
        {
            // With no parent the transform is left exactly as it is.
            return;
        }

        Vector3 position = transform.position;
        
        // A locked axis keeps the world coordinate of the first placement after Initialize.
        if( transformInfo.lockXPosition ) position.x = initialPosition.x;
        if( transformInfo.lockYPosition ) position.y = initialPosition.y;
        if( transformInfo.lockZPosition ) position.z = initialPosition.z;

        Quaternion t = target;
        Vector3 e = t.eulerAngles;
        
        // The locked axes replace the parent's Euler angle with the matching angle of
        // lockRotation.
        if( transformInfo.lockXRotation ) e.x = lockRotation.eulerAngles.x;
        if( transformInfo.lockYRotation ) e.y = lockRotation.eulerAngles.y;
        if( transformInfo.lockZRotation ) e.z = lockRotation.eulerAngles.z;
        
        target = Quaternion.Euler(  e );
        
        // Override with world coords
        if( transformInfo.worldXPosition ) position.x = transformInfo.position.x;
        // These run after the locks, so a world override beats a lock on the same axis. It treats
        // transformInfo.position as an absolute world coordinate.
        if( transformInfo.worldYPosition ) position.y = transformInfo.position.y;
        if( transformInfo.worldZPosition ) position.z = transformInfo.position.z;
        
        transform.position = position;

        Quaternion rotation   = Quaternion.Euler( transformInfo.rotation );
        Quaternion targetFace = Quaternion.identity;

        switch( transformInfo.targetEnum ) {
            case TransformTarget.NONE:
                break;
            
            case TransformTarget.CAMERAFACING:
                // Needs a camera tagged as main. A positive camerafacing_offset pulls the object
                // toward the camera along the line of sight, and a negative one pushes it away.
                Vector3 delta = Camera.main.transform.position - transform.position;
                targetFace = Quaternion.LookRotation( delta );

                transform.localPosition += Vector3.Normalize( delta ) * transformInfo.camerafacing_offset;
                break;
            
            case TransformTarget.TARGET:
                // With no target transform, targetFace stays identity.
                if( transformInfo.targetTransform != null )
                     targetFace = Quaternion.LookRotation( transformInfo.targetTransform.position - transform.position );
                break;
        }

        rotation = ProcessRotationVelocity(rotation);

        // World and TARGET modes drop the parent rotation. Otherwise the rotation is built from
        // facing, then the parent rotation with its locks, then the configured Euler rotation.
        if( transformInfo.isWorld || transformInfo.targetEnum == TransformTarget.TARGET )
            transform.rotation = targetFace * rotation;
        else
            transform.rotation = targetFace * target * rotation;

        // The scales are multiplied per axis. For example, scale (1,2,1) with a parent localScale
        // of (2,2,2) gives (2,4,2).
        if( transformInfo.inheritScale && transformInfo.parentObject )
            transform.localScale = Vector3.Scale( transformInfo.scale, transformInfo.parentObject.transform.localScale );
        else
            transform.localScale = transformInfo.scale;
    }
}
