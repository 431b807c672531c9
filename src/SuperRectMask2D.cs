/*
 * A RectMask2D variant that claims a slot from SuperRectManager in Start and returns it in
 * OnDestroy. Start also finds the parent canvas, encodes the slot index in parametersRect and
 * passes its own GameObject to AddCanvasRenderersActual. The x, y, z, w fields and the renderer
 * lists are declared here for the mask's values and bookkeeping.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SuperRectMask2D : RectMask2D
{
	public int globalMaskIndex;
	Canvas parentCanvas;
	Rect parametersRect;

	public bool setValues;
	public float x;
	public float y;
	public float z;
	public float w;

	public int numUIManagedRenderers;
	public int numUIMaterialControllers;
	public int numCanvasRenderers;

	List<CanvasRenderer> ourCanvasRenderers = new List<CanvasRenderer>();
	List<CanvasRenderer> managedCanvasRenderers = new List<CanvasRenderer>();
	
	List<UIMaterialController> _UIMaterialControllers = new List<UIMaterialController>();
	
	List<GameObject> gameObjectsToProcess = new List<GameObject>();

	Vector3[] lastCorners = new Vector3[4];

	Vector4 clipVector = new Vector4();

	protected override void Start()
	{

		parentCanvas = gameObject.GetComponentInParent<Canvas>();
		parametersRect = new Rect();

		// If no slot is free, the manager logs an error and returns 0, so this mask then shares
		// the default slot.
		globalMaskIndex = SuperRectManager.Instance.GetNewSuperRectIndex();

		parametersRect = new Rect();
		parametersRect.x = 0.0f;
		parametersRect.y = 1.0f;
		// Setting xMax and yMax resizes the rect from its x and y. With index 2, the width is 2 -
		// 0 = 2 and the height is 2 - 1 = 1.
		parametersRect.xMax = globalMaskIndex;
		parametersRect.yMax = globalMaskIndex;
		
		AddCanvasRenderersActual(gameObject);

		return;
	}




	public void AddCanvasRenderers(GameObject go)
	{
		AddCanvasRenderersActual( go );
	}
	
	public void AddCanvasRenderersActual(GameObject go)
	{
	}

	public override void PerformClipping()
	{
	}

	/// <summary>
	/// Returns true for TextMesh Pro text, sub-mesh or inline graphic objects. Unlike
	/// UIMaterialController.SkipComponent, it also checks TMP_SubMesh.
	/// </summary>
	bool SkipComponent( GameObject checkObject )
	{
		if( checkObject.GetComponent<TMPro.TextMeshProUGUI>() != null ||
		    checkObject.GetComponent<TMPro.TMP_SubMesh>() != null ||
		    checkObject.GetComponent<TMPro.InlineGraphic>() != null )
		{
			return true;
		}
		return false;
	}


	void OnDestroy()
	{
		// Hands the slot back so a later mask can claim it.
		SuperRectManager.Instance.RemoveSuperRect(globalMaskIndex);
	}
}
