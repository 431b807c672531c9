using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
    using UnityEditor;
    using UnityEditor.SceneManagement;
#endif

/// <summary>
/// Super cam utility functions for all use
/// </summary>
public static class SuperCamUtility
{
    /// <summary>
    /// Paths
    /// </summary>

    //Super cam configuration / where our cameras are loaded
    public const string CONFIG_DIRECTORY = "Cameras/SuperCamConfig";

    /// <summary>
    /// Naming conventions
    /// </summary>
    //where we store our sequences on the camera object
    public const string SEQUENCE_CONTAINER = "SequenceContainer";

    //the prefix for our sequences
    public const string SEQUENCE_PREFIX = "s_";

    //the name of the main camera object 
    public const string SUPER_CAM = "SuperCam";

    //our camera look point for the camera
    public const string LOOK_POINT = "LookPoint";

    //editor only editor camera
    public const string EDITOR_CAM = "SuperEditorCam";

    //ui settings "constains control point colors / idle colors / input colors"
    public const string UI_SETTINGS = "SuperCamUISettings";

    /// <summary>
    /// General settings
    /// </summary>
    // our target frame rate, might move this into our super cam editor configuration
    public const int TARGET_FRAME_RATE = 30;

    /// <summary>
    /// Returns our super cam configuration
    /// </summary>
    /// <returns></returns>
    public static SuperCamConfig GetSuperCamConfig()
    {
        GameObject go = Resources.Load(CONFIG_DIRECTORY) as GameObject;

        return go.GetComponent<SuperCamConfig>();
    }

    /// <summary>
    /// Returns our camera directory path
    /// </summary>
    /// <returns></returns>
    public static string GetCameraDirectory()
    {
        SuperCamConfig config = GetSuperCamConfig();

        if(config == null)
        {
            return string.Empty;
        }

        return config.CameraDirectory;
    }

    /// <summary>
    /// Returns our sequence directory path
    /// </summary>
    /// <returns></returns>
    public static string GetSequencesDirectory()
    {
        SuperCamConfig config = GetSuperCamConfig();

        if (config == null)
        {
            return string.Empty;
        }

        return config.SequenceDirectory;
    }

    /// <summary>
    /// Returns our sequence container game object found at runtime
    /// </summary>
    /// <returns></returns>
    public static GameObject GetSequenceContainer()
    {
        return GameObject.Find(SEQUENCE_CONTAINER);
    }

    /// <summary>
    /// Returns our sequence found by name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static SuperCamSequence FindSequence(string name)
    {
        GameObject sequenceObject = GameObject.Find(name);

        if (sequenceObject == null)
        {
            return null;
        }

        return sequenceObject.GetComponent<SuperCamSequence>();
    }

    /// <summary>
    /// Gets the idle sequence based off of super cam manager or what we are blending with
    /// worst case it is our default battle idle
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static SuperCamSequence GetIdleSequence(SuperCamSequence s)
    {
        if (SuperCamManager.Instance == null || SuperCamManager.Instance.IdleSequence == null)
        {
            if (s != null && s.BlendSequence != null) { return s.BlendSequence; }

            return LoadSequence("s_battle_idle_default");
        }

        return SuperCamManager.Instance.IdleSequence;
    }

    /// <summary>
    /// Load and create our sequence object provided the name and container
    /// </summary>
    /// <param name="name"></param>
    /// <param name="container"></param>
    /// <returns></returns>
    public static SuperCamSequence LoadAndCreateSequence(string name, GameObject container)
    {
        SuperCamSequence targetSequence = FindSequence(name);

        if (targetSequence != null) { return targetSequence; }

        GameObject targetSequenceObject = LoadSequenceObjPrefab(name);
        if(targetSequenceObject == null) { return null; }

        GameObject newSequenceObject = GameObject.Instantiate(targetSequenceObject);

        if(newSequenceObject == null) { return null; }

        newSequenceObject.name = name;

        if (container != null)
        {
            newSequenceObject.transform.SetParent(container.transform);
        }

        return newSequenceObject.GetComponent<SuperCamSequence>();
    }

    /// <summary>
    /// Load sequence GAME OBJECT provided the name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static GameObject LoadSequenceObjPrefab(string name)
    {
        string path = GetSequencesDirectory() + "/" + name;

        GameObject prefab = Resources.Load<GameObject>(path);

        if (prefab == null) { return null; }

        return prefab;
    }

    /// <summary>
    /// Load sequence provided the name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static SuperCamSequence LoadSequence(string name)
    {
        GameObject prefab = LoadSequenceObjPrefab(name);

        if (prefab != null)
        {
            return prefab.GetComponent<SuperCamSequence>();
        }

        return null;
    }

    /// <summary>
    /// Load all of the sequences provided the configuration path
    /// </summary>
    /// <returns></returns>
    public static GameObject[] LoadSequencePrefabs()
    {
        return Resources.LoadAll<GameObject>(GetSequencesDirectory());
    }

    /// <summary>
    /// Destroy our current sequence object
    /// </summary>
    /// <param name="sequence"></param>
    public static void CleanUpSequence(SuperCamSequence sequence)
    {
        if (sequence == null) { return; }

        DestroyInternal(sequence.gameObject);
    }

    /// <summary>
    /// Clean up sequence objects on the camera we found at runtime
    /// </summary>
    public static void ClearSequencesFromCamera()
    {
        SuperCamController controller = FindCamera();

        if (controller == null) { return; }

        ClearSequencesFromCamera(controller.gameObject);
    }

    /// <summary>
    /// Clean up sequence objects by camera object
    /// </summary>
    /// <param name="camera"></param>
    public static void ClearSequencesFromCamera(SuperCamController camera)
    {
        if (camera == null) { return; }

        ClearSequencesFromCamera(camera.gameObject);
    }

    /// <summary>
    /// Clean up sequence objects by camera GAME OBJECT 
    /// </summary>
    /// <param name="camera"></param>
    public static void ClearSequencesFromCamera(GameObject camera)
    {
        if (camera == null) { return; }

        //clear sequences saved to the camera game object root
        foreach (Transform child in camera.transform)
        {
            if (child.name.Contains(SEQUENCE_PREFIX))
            {
                DestroyInternal(child.gameObject);
            }
            else if (child.name == SEQUENCE_CONTAINER)
            {
                //clear sequences saved to our sequence container if it exists
                foreach (Transform ccChild in child.transform)
                {
                    if (ccChild.name.Contains(SEQUENCE_PREFIX))
                    {
                        DestroyInternal(ccChild.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Create our editor camera
    /// </summary>
    public static void CreateEditorCamera()
    {
        GameObject editorCameraGO = GameObject.Find(EDITOR_CAM);

        if (editorCameraGO == null)
        {
            editorCameraGO = new GameObject(EDITOR_CAM, typeof(Camera));
            editorCameraGO.hideFlags = HideFlags.HideAndDontSave;
        }

        Camera cameraComponent = editorCameraGO.GetComponent<Camera>();
        cameraComponent.cullingMask = 1 << 10;
        cameraComponent.transform.position = Vector3.one * 100000;
    }

    /// <summary>
    /// Create a look point on the camera to mark the look target
    /// </summary>
    /// <returns></returns>
    public static GameObject CreateLookPointObject()
    {
        GameObject lookPoint = new GameObject(LOOK_POINT);
        GameObject cachedCam = GameObject.Find(SUPER_CAM);
        if (cachedCam != null && cachedCam.transform.parent != null) { lookPoint.transform.SetParent(cachedCam.transform.parent); }
        lookPoint.transform.localPosition = Vector3.zero;
        lookPoint.transform.localScale = Vector3.one;

        return lookPoint;
    }

    /// <summary>
    /// Create a super cam sequence on the scene provided the following configuration
    /// name
    /// container
    /// 
    /// NOTE: for now we need a sequence container, this should be refactored later
    /// </summary>
    /// <param name="container"></param>
    /// <returns></returns>
    public static SuperCamSequence CreateSequenceObject(string name = "s_new", GameObject container = null)
    {
        SuperCamSequence temp = new GameObject(name).AddComponent<SuperCamSequence>();
        if(temp != null && container != null)
        {
            //create our splines for movement
            temp.Init();

            //apply our container for cleanliness
            temp.transform.SetParent(container.transform);
        }

        return temp;
    }

    /// <summary>
    /// Create a sequence prefab provided a preconfigured game object that edits it's components
    /// prior to saving the prefab
    /// </summary>
    /// <param name="obj"></param>
    public static void CreateSequencePrefab(GameObject obj)
    {
        if(obj == null)
        {
            return;
        }
    }

    /// <summary>
    /// Apply our current keyframes to our saved prefab path provided a game object 
    /// that might be out of sync with our saved prefab
    /// </summary>
    /// <param name="obj"></param>
    public static void ApplySequencePrefab(GameObject obj)
    {
        if (SequenceExists(obj.name))
        {
            //write out new values and override
            GameObject loadedAsset = LoadSequenceObjPrefab(obj.name);
            ApplyChangesToPrefab(obj, loadedAsset);
        }
        else
        {
            //if sequence does not exist write out new prefab
            CreateSequencePrefab(obj);
        }
    }

    /// <summary>
    /// Internal applying of the changes
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="prefab"></param>
    public static void ApplyChangesToPrefab(GameObject obj, GameObject prefab)
    {
    }

    /// <summary>
    /// Find look point game object on scene
    /// </summary>
    /// <returns></returns>
    public static GameObject FindLookPoint()
    {
        return GameObject.Find(LOOK_POINT);
    }

    /// <summary>
    /// Finds the first sequence object on the camera
    /// </summary>
    /// <returns></returns>
    public static SuperCamSequence FindSequence()
    {
        SuperCamController controller = FindCamera();
        if(controller == null) { return null; }

        return controller.GetComponentInChildren<SuperCamSequence>();
    }

    /// <summary>
    /// Find camera controller provided name we use our naming convention 
    /// </summary>
    /// <returns></returns>
    public static SuperCamController FindCamera()
    {
        GameObject obj = GameObject.Find(SUPER_CAM);

        if (obj == null)
        {
            return null;
        }

        return obj.GetComponent<SuperCamController>();
    }

    /// <summary>
    /// Load and create our camera provided our configuration
    /// </summary>
    public static SuperCamController LoadAndCreateCamera()
    {
        return LoadAndCreateCamera(Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Load and create our camera provided the position and rotation
    /// </summary>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <returns></returns>
    public static SuperCamController LoadAndCreateCamera(Vector3 position, Quaternion rotation, Transform container = null)
    {
        GameObject cached = GameObject.Find(SUPER_CAM);
        if (cached != null)
        {
            return cached.GetComponent<SuperCamController>();
        }

        string cameraDirectory = SuperCamUtility.GetCameraDirectory();

        GameObject prefab = Resources.Load(cameraDirectory) as GameObject;

        if(prefab == null)
        {
            return null;
        }

        GameObject camCache = GameObject.Instantiate(prefab, position, rotation);
        camCache.name = SUPER_CAM;

        if (container != null) { camCache.transform.SetParent(container); }

        SuperCamController cc = camCache.GetComponent<SuperCamController>();
        cc.Cam.depth = 1;

        return cc;
    }

    /// <summary>
    /// Returns our world position provided our camera container parent
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="world"></param>
    /// <returns></returns>
    public static Vector3 GetContainerLocal(Transform parent, Vector3 world)
    {
        if (parent == null) { return world; }
        return parent.InverseTransformPoint(world);
    }

    /// <summary>
    /// Returns our world position provided our camera container parent / our local position
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="local"></param>
    /// <returns></returns>
    public static Vector3 GetContainerWorld(Transform parent, Vector3 local)
    {
        if (parent == null) { return local; }

        return parent.TransformPoint(local);
    }

    /// <summary>
    /// Cleanup our editor
    /// </summary>
    public static void CleanUpEditor()
    {
        DestroyLookPoint();
        DestroySuperCam();
        DestroyEditorCamera();
    }

    public static void DestroyEditorCamera()
    {
        GameObject editorCameraGO = GameObject.Find(EDITOR_CAM);

        if (editorCameraGO == null) { return; }

        DestroyInternal(editorCameraGO);
    }

    /// <summary>
    /// Remove the look point from the scene
    /// </summary>
    public static void DestroyLookPoint()
    {
        GameObject lookPointCache = GameObject.Find(LOOK_POINT);

        if (lookPointCache == null) { return; }

        DestroyInternal(lookPointCache);
    }

    /// <summary>
    /// Remove the camera from the scene
    /// </summary>
    public static void DestroySuperCam()
    {
        GameObject cached = GameObject.Find(SUPER_CAM);

        if (cached == null) { return; }

        DestroyInternal(cached);
    }

    /// <summary>
    /// Internal calls for removing a game object provided the GameObject
    /// </summary>
    /// <param name="obj"></param>
    public static void DestroyInternal(GameObject obj)
    {
        if (Application.isPlaying)
        {
            GameObject.Destroy(obj);
        }
        else
        {
            GameObject.DestroyImmediate(obj);
        }
    }

    /// <summary>
    /// Normalize our time provided a time and a duration
    /// </summary>
    /// <param name="t"></param>
    /// <param name="d"></param>
    /// <returns></returns>
    public static float NormalizeTime(float t, float d)
    {
        if (d == 0) { return 0; }
        if (t < 0) { t = Mathf.Abs(t); }
        if (d < 0) { d = Mathf.Abs(d); }

        return t / d;
    }

    /// <summary>
    /// Limiter for browsing keyframe curves, we don't want tnotetracks on the exact 15 fps frame but on an interpolated frame
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    public static float FrameToTime(int frame)
    {
        return frame * TimePerFrame();
    }

    /// <summary>
    /// Used for creating hard lined notetracks provided a frame
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static int TimeToFrame(float time)
    {
        return (int)(TARGET_FRAME_RATE * time + TimePerFrame() * .5f);
    }

    /// <summary>
    /// Checks to see if our sequence exists
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool SequenceExists(string name)
    {
        string filePath = GetSequencesDirectory() + "/" + name;

        return Resources.Load(filePath) != null;
    }

    /// <summary>
    /// Will reset all of our curves 
    /// </summary>
    public static void ResetAllCurvesDialogue(Action<bool> onComplete)
    {
        CloseDialogue(onComplete, "Reset Curves", "Are you sure you want to reset all curves?", "Yes", "No");
    }

    /// <summary>
    /// Close and save our sequence
    /// </summary>
    /// <param name="onComplete"></param>
    /// <param name="targetToSave"></param>
    public static void CloseSequenceDialogue(Action<bool> onComplete, GameObject targetToSave)
    {
        Action<bool> internalClose = (confirm) =>
        {
            if(targetToSave != null)
            {
                if (confirm)
                {
                    ApplySequencePrefab(targetToSave);
                }
            }
            
            if(onComplete != null)
            {
                onComplete(confirm);
            }
        };

        CloseDialogue(internalClose, "Closing Current Sequence", "Would you like to save it?", "Yes", "No");
    }

    /// <summary>
    /// Jump to a dynamic input in the editor mode
    /// </summary>
    /// <param name="sequence"></param>
    /// <param name="controller"></param>
    /// <param name="n"></param>
    public static void JumpTo(SuperCamSequence sequence, SuperCamController controller, float n)
    {
        if (sequence == null || controller == null) { return; }

        controller.UpdateCamera(n, sequence, null, null);
    }

    /// <summary>
    /// Close our editor window provided a callback and a target to save
    /// </summary>
    /// <param name="onComplete"></param>
    /// <param name="targetToSave"></param>
    public static void CloseEditorWindowDialogue(Action<bool> onComplete, GameObject targetToSave)
    {
        CloseDialogue(onComplete, "Closing Editor Window", "Are you sure you want to close the window?", "Yes", "No");
    }

    /// <summary>
    /// Close dialogue base call
    /// </summary>
    /// <param name="onComplete"></param>
    /// <param name="title"></param>
    /// <param name="msg"></param>
    /// <param name="confirm"></param>
    /// <param name="decline"></param>
    public static void CloseDialogue(Action<bool> onComplete, string title, string msg, string confirm, string decline)
    {
#if UNITY_EDITOR
        if (EditorUtility.DisplayDialog(title, msg, confirm, decline))
        {
            if (onComplete != null)
            {
                onComplete(true);
            }
        }
        else
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
        }
#endif
    }

    /// <summary>
    /// Creates our control curve bounds provided the axis splines and our duration
    /// </summary>
    /// <param name="splines"></param>
    /// <param name="duration"></param>
    /// <returns></returns>
    public static Bounds GetControlCurveBounds(BezierSpline[] splines, float duration)
    {
        if(splines == null || splines.Length == 0)
        {
            Vector3 defualtSize = new Vector3(duration, 0f);
            Vector3 defaultCenter = new Vector3(duration * .5f, 0f);

            return new Bounds(defaultCenter, defualtSize);
        }

        Vector3 center = Vector3.zero;
        Vector3 size = Vector3.zero;
        float tempSizeXMin = 0f;
        float tempSizeXMax = 0f;
        float tempSizeYMin = 0f;
        float tempSizeYMax = 0f;

        for (int i = 0; i < splines.Length; i++)
        {
            var spline = splines[i];

            if(i == 0)
            {
                tempSizeXMin = spline.SplineBounds.min.x;
                tempSizeXMax = spline.SplineBounds.max.x;
                tempSizeYMin = spline.SplineBounds.min.y;
                tempSizeYMax = spline.SplineBounds.max.y;
            }
            else
            {
                if (spline.SplineBounds.min.x < tempSizeXMin)
                {
                    tempSizeXMin = spline.SplineBounds.min.x;
                }

                if (spline.SplineBounds.max.x > tempSizeXMax)
                {
                    tempSizeXMax = spline.SplineBounds.max.x;
                }

                if (spline.SplineBounds.min.y < tempSizeYMin)
                {
                    tempSizeYMin = spline.SplineBounds.min.y;
                }

                if (spline.SplineBounds.max.y > tempSizeYMax)
                {
                    tempSizeYMax = spline.SplineBounds.max.y;
                }
            }
        }

        //keep control curve bounds independent of sequence length

        size = new Vector3(duration, tempSizeYMax - tempSizeYMin);
        center = new Vector3(duration * 0.5f, tempSizeYMin + size.y * .5f);

        return new Bounds(center, size);
    }

    /// <summary>
    /// Our time per frame for editor curve snapping
    /// </summary>
    /// <returns></returns>
    public static float TimePerFrame()
    {
        return 1.0f / TARGET_FRAME_RATE;
    }

    /// <summary>
    /// Snap to frame provided incoming normalized time and duration
    /// </summary>
    /// <param name="t"></param>
    /// <param name="d"></param>
    /// <returns></returns>
    public static float SnapTimeToFrame(float t, float d)
    {
        t = Mathf.Clamp(t, 0f, d) + TimePerFrame() * .5f;

        return TimeToFrame(t) * TimePerFrame();
    }

    /// <summary>
    /// This is somewhat of an expensive call
    /// provided a normalized time value we will iterate through each groups axis and validate
    /// our incoming normalized time with the spline.
    /// 
    /// Yeah so, apparently there is no way to evaluate spline by time. It evaluates based off of node size.
    /// 
    /// This will work for us if we evaluate our time relative to the axis spline dimensions provided our spline is
    /// +1 spline in Time, as there is no way to get the time at t = .5f, will clamp start and end and return the normalized value
    /// </summary>
    /// <param name="t"></param>
    /// <param name="curveBounds"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <returns></returns>
    public static Vector3 TimePerAxis(float t, Bounds curveBounds, BezierSpline x, BezierSpline y, BezierSpline z)
    {
        //store our total size on the x axis our time axis
        float fSize = curveBounds.max.x - curveBounds.min.x;

        //apply our normalized time to our store x size
        float finalTime = curveBounds.min.x + fSize * t;

        float xTime = 0f;
        if (x != null)
        {
            //means we are passed start of axis
            if (finalTime < x.SplineBounds.min.x)
            {
                xTime = 0f;
            }
            else if (finalTime >= x.SplineBounds.max.x)//means we are passed end of axis
            {
                xTime = 1f;
            }
            else
            {
                //divide our final time by it's bounds
                float minOffset = (finalTime - x.SplineBounds.min.x);
                float clampOffset = Mathf.Clamp(minOffset, 0f, x.SplineBounds.max.x);
                xTime = Mathf.Clamp01(clampOffset / Mathf.Clamp(x.SplineBounds.size.x, .01f, float.MaxValue));
            }
        }

        float yTime = 0f;
        if (y != null)
        {
            //means we are passed start of axis
            if (finalTime < y.SplineBounds.min.x)
            {
                yTime = 0f;
            }
            else if (finalTime >= y.SplineBounds.max.x)//means we are passed end of axis
            {
                yTime = 1f;
            }
            else
            {
                //divide our final time by it's bounds
                float minOffset = (finalTime - y.SplineBounds.min.x);
                float clampOffset = Mathf.Clamp(minOffset, 0f, y.SplineBounds.max.x);
                yTime = Mathf.Clamp01(clampOffset / Mathf.Clamp(y.SplineBounds.size.x, .01f, float.MaxValue));
            }
        }

        float zTime = 0f;
        if (z != null)
        {
            //means we are passed start of axis
            if (finalTime < z.SplineBounds.min.x)
            {
                zTime = 0f;
            }
            else if (finalTime >= z.SplineBounds.max.x)//means we are passed end of axis
            {
                zTime = 1f;
            }
            else
            {
                float minOffset = (finalTime - z.SplineBounds.min.x);
                float clampOffset = Mathf.Clamp(minOffset, 0f, z.SplineBounds.max.x);
                zTime = Mathf.Clamp01(clampOffset / Mathf.Clamp(z.SplineBounds.size.x, .01f, float.MaxValue));
            }
        }

        return new Vector3(xTime, yTime, zTime);
    }

    /// <summary>
    /// Wrapper for getting super cam ui settings
    /// </summary>
    /// <returns></returns>
    public static SuperCamUISettings GetUISettings()
    {
        SuperCamConfig config = GetSuperCamConfig();

        GameObject go = Resources.Load(config.UISettingsDirectory + UI_SETTINGS) as GameObject;

        return go.GetComponent<SuperCamUISettings>();
    }

    /// <summary>
    /// Wrapper for getting our list of game objects provided the player type / our targets in play
    /// </summary>
    /// <param name="playerType"></param>
    /// <returns></returns>
    public static List<GameObject> GetCameraTargetsGameObjects(SuperCamCommon.PlayerTypes playerType)
    {
        List<SuperCamTarget> targets = GetCameraTargets(playerType);

        List<GameObject> result = new List<GameObject>();

        for (int i = 0; i < targets.Count; i++)
        {
            var target = targets[i];
            if (target == null) { continue; }

            if (target.TargetBone != null)
            {
                result.Add(target.TargetBone);
            }
            else
            {
                result.Add(target.gameObject);
            }
        }

        return result;
    }

    /// <summary>
    /// Wrapper for getting our ref to the targets
    /// </summary>
    /// <param name="playerType"></param>
    /// <returns></returns>
    public static List<SuperCamTarget> GetCameraTargets(SuperCamCommon.PlayerTypes playerType)
    {
        //if playing / return the targets in scene
        if(Application.isPlaying && SuperCamManager.Instance != null)
        {
            switch (playerType)
            {
                case SuperCamCommon.PlayerTypes.OPPONENT:
                    return SuperCamManager.Instance.OpponentTargets;

                case SuperCamCommon.PlayerTypes.PLAYER:
                    return SuperCamManager.Instance.PlayerTargets;
            }
        }
        else //else just search the scene
        {
            SuperCamTarget[] targets = GameObject.FindObjectsOfType<SuperCamTarget>();
            List<SuperCamTarget> result = new List<SuperCamTarget>();

            if(targets != null)
            {
                for (int i = 0; i < targets.Length; i++)
                {
                    var target = targets[i];
                    if (target == null || target.TargetType != playerType) { continue; }

                    result.Add(target);
                }
            }


            return result;
        }

        return new List<SuperCamTarget>();
    }

    /// <summary>
    /// Will return the current camera global settings and settings index
    /// </summary>
    /// <returns></returns>
    public static SuperCamGlobalSettings.CamSettings GetCurrentGlobalSettings()
    {
        SuperCamController cameraController = FindCamera();

        if (cameraController == null) { return null; }

        SuperCamGlobalSettings settings = cameraController.GetComponent<SuperCamGlobalSettings>();
        if (settings == null) { return null; }

        return settings.GetActiveSettings();
    }

    /// <summary>
    /// Returns our camera start position
    /// </summary>
    /// <returns></returns>
    public static Vector3 GetLastCameraStartPosition(SuperCamSequence currentSequence, float normal)
    {
        if (currentSequence == null) { return Vector3.zero; }

        if (Application.isPlaying == false)
        {
            if (currentSequence.PrevSequence != null)
            {
                //return our previous sequence if editor is writing out changes
                return currentSequence.PrevSequence.MoveGroup.EvaluateToVector3(1, currentSequence.Duration);
            }
        }

        if(SuperCamManager.Instance != null && SuperCamManager.Instance.HasPreviousSequence) 
        {
            return SuperCamManager.Instance.MoveStart;
        }
        else
        {
            return currentSequence.MoveGroup.EvaluateToVector3(normal, currentSequence.Duration);
        }
    }

    /// <summary>
    /// Returns our current sequence move look point provided our current sequence and normal time
    /// </summary>
    /// <returns></returns>
    public static Vector3 GetLastCameraStartLook(SuperCamSequence currentSequence, float normal)
    {
        if (currentSequence == null) { return Vector3.zero; }

        if (Application.isPlaying == false)
        {
            if(currentSequence.PrevSequence != null)
            {
                //return our previous sequence if editor is writing out changes
                return currentSequence.PrevSequence.LookGroup.EvaluateToVector3(1, currentSequence.Duration);
            }
        }

        if (SuperCamManager.Instance != null && SuperCamManager.Instance.HasPreviousSequence)
        {
            return  SuperCamManager.Instance.LookStart;
        }
        else
        {
            return currentSequence.LookGroup.EvaluateToVector3(normal, currentSequence.Duration);
        }
    }

    /// <summary>
    /// Returns our last camera starting FOV provided our current sequence and our normalized time
    /// </summary>
    /// <returns></returns>
    public static float GetLastCameraStartFOV(SuperCamSequence currentSequence, float normal)
    {
        if(currentSequence == null) { return 45f; }

        if (Application.isPlaying == false)
        {
            if (currentSequence.PrevSequence != null)
            {
                //return our previous sequence if editor is writing out changes
                return currentSequence.PrevSequence.FOVGroup.EvaluateToVector3(1, currentSequence.Duration).x;
            }
        }

        if (SuperCamManager.Instance != null && SuperCamManager.Instance.HasPreviousSequence)
        {
            return SuperCamManager.Instance.FOVStart;
        }
        else
        {
            return currentSequence.FOVGroup.EvaluateToVector3(normal, currentSequence.Duration).x;
        }
    }

    /// <summary>
    /// Returns our last camera starting Roll provided our current sequence and our normalized time
    /// </summary>
    /// <returns></returns>
    public static float GetLastCameraStartRoll(SuperCamSequence currentSequence, float normal)
    {
        if (currentSequence == null) { return 0f; }

        if (Application.isPlaying == false)
        {
            if (currentSequence.PrevSequence != null)
            {
                //return our previous sequence if editor is writing out changes
                return currentSequence.PrevSequence.RollGroup.EvaluateToVector3(1, currentSequence.Duration).x;
            }
        }


        if (SuperCamManager.Instance != null && SuperCamManager.Instance.HasPreviousSequence)
        {
            return SuperCamManager.Instance.RollStart;
        }
        else
        {
            return currentSequence.RollGroup.EvaluateToVector3(normal, currentSequence.Duration).x;
        }
    }

    /// <summary>
    /// Helper to inverse the player type provided the incoming type
    /// </summary>
    /// <param name="initial"></param>
    /// <returns></returns>
    public static SuperCamCommon.PlayerTypes InversePlayerType(SuperCamCommon.PlayerTypes initial)
    {
        switch (initial)
        {
            case SuperCamCommon.PlayerTypes.OPPONENT:

                return SuperCamCommon.PlayerTypes.PLAYER;

            case SuperCamCommon.PlayerTypes.PLAYER:

                return SuperCamCommon.PlayerTypes.OPPONENT;
        }

        return SuperCamCommon.PlayerTypes.OPPONENT;
    }
}
