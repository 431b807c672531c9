/*
 * Places a particle system relative to a parent object each frame, then applies axis locks, a look
 * direction, optional length scaling and scale inheritance.
 */
using System;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXParticleTransform : FXTransform
{
    ParticleSystemRenderer pr = null;

    public override void TransformUpdate()
    {
        Quaternion parentRotation = Quaternion.identity;

        //position particle system if it has a parent
        if (transformInfo.parentObject)
        {
            // Camera-facing effects keep an identity parent rotation, so only the look rotation
            // turns them.
            if (transformInfo.targetEnum != TransformTarget.CAMERAFACING)
                parentRotation = transformInfo.parentObject.transform.rotation;

            Vector3 fixedPosition = transformInfo.position;
            if (transformInfo.use_position_multiplier)
            {
                // The offset is scaled by a curve evaluated at normalizedTime; with a curve value
                // of 0.5, an offset of (0,2,0) adds (0,1,0) before the point is converted to world
                // space.
                fixedPosition += transformInfo.position_offset * transformInfo.position_multiplier.Evaluate(normalizedTime);
            }
            transform.position = transformInfo.parentObject.transform.TransformPoint(fixedPosition);

            if (!hasInitialized)
            {
                initialPosition = transform.position;
            }
            hasInitialized = true;
        }
        else
            return;

        // Each locked axis is put back to the world coordinate captured on the first frame, so the
        // effect follows the parent only along the free axes.
        Vector3 fixedPos = transform.position;
        if (transformInfo.lockXPosition)
        {
            fixedPos.x = initialPosition.x;
        }

        if (transformInfo.lockYPosition)
        {
            fixedPos.y = initialPosition.y;
        }

        if (transformInfo.lockZPosition)
        {
            fixedPos.z = initialPosition.z;
        }

        //lock rotation if user wants it
        Quaternion newParentRotation = parentRotation;
        Vector3 euler = newParentRotation.eulerAngles;

        // Locked rotation axes take their Euler angle from lockRotation instead of the parent.
        if (transformInfo.lockXRotation)
        {
            euler.x = lockRotation.eulerAngles.x;
        }

        if (transformInfo.lockYRotation)
        {
            euler.y = lockRotation.eulerAngles.y;
        }

        if (transformInfo.lockZRotation)
        {
            euler.z = lockRotation.eulerAngles.z;
        }

        parentRotation = Quaternion.Euler(euler);
        // The world flags overwrite an axis with the raw configured position, which is treated as
        // a world coordinate and not converted by the parent.
        if (transformInfo.worldXPosition)
        {
            fixedPos.x = transformInfo.position.x;
        }

        if (transformInfo.worldYPosition)
        {
            fixedPos.y = transformInfo.position.y;
        }

        if (transformInfo.worldZPosition)
        {
            fixedPos.z = transformInfo.position.z;
        }

        transform.position = fixedPos;
        Quaternion targetRotation = Quaternion.Euler(transformInfo.rotation);

        Quaternion lookRotation = Quaternion.identity;
        switch (transformInfo.targetEnum)
        {
            case TransformTarget.NONE:
                break;

            case TransformTarget.CAMERAFACING:
                if (Camera.main != null)
                {
                    Vector3 localPos = Camera.main.transform.position - transform.position;
                    // The look direction runs from the particle to the camera, and the effect is
                    // pushed that way by camerafacing_offset.
                    lookRotation = Quaternion.LookRotation(localPos);
                    transform.localPosition += Vector3.Normalize(localPos) * transformInfo.camerafacing_offset;
                }
                break;

            case TransformTarget.TARGET:
                if (transformInfo.targetTransform != null)
                {
                    lookRotation = Quaternion.LookRotation(transformInfo.targetTransform.position - transform.position);
                }
                else
                    return;
                break;
        }
        targetRotation = ProcessRotationVelocity(targetRotation);

        if (transformInfo.autoScale && transformInfo.targetTransform != null)
        {
            float distance = Vector3.Distance(transformInfo.targetTransform.position, transform.position);
            if (pr == null)
                pr = GetComponent<ParticleSystemRenderer>();

            if (pr != null)
                pr.lengthScale = -(distance * 2f) + transformInfo.scaleOffset;
        }

        // World-space effects and effects aimed at a target ignore the parent rotation; all others
        // compose look, then parent, then configured rotation.
        if (transformInfo.isWorld == true)
        {
            transform.rotation = lookRotation * targetRotation;
        }
        else if (transformInfo.targetEnum == TransformTarget.TARGET && transformInfo.targetTransform != null)
        {
            transform.rotation = lookRotation * targetRotation;
        }
        else
        {
            transform.rotation = lookRotation * parentRotation * targetRotation;
        }

        // Inherited scale multiplies per axis: (1,2,1) with a parent local scale of (2,2,2) gives
        // (2,4,2).
        if (transformInfo.inheritScale && transformInfo.parentObject)
        {
            transform.localScale = Vector3.Scale(transformInfo.scale, transformInfo.parentObject.transform.localScale);
        }
        else
            transform.localScale = transformInfo.scale;
    }
}
