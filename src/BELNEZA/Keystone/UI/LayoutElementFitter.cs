/*
 * Keeps this layout element's preferred width or height in step with an AspectRatioFitter on the
 * same object, so a parent layout group sizes it to the fitter's ratio. Children stay hidden until
 * one frame after Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace BELNEZA.Keystone.UI {
	[ExecuteInEditMode]
	public class LayoutElementFitter : LayoutElement
	{
		// References.
		private RectTransform _rectTransform;
		/// <summary>
		/// Can be null, in which case Update does nothing.
		/// </summary>
		private AspectRatioFitter _fitter; 

		#region Unity Lifecycle
		protected override void Awake()
		{
			base.Awake();

			_rectTransform = GetComponent<RectTransform>();
			_fitter = GetComponent<AspectRatioFitter>();
		}
		
		private void Start()
		{
			// Children are turned off here and back on by the WaitForLayout callback, which runs
			// on the frame after Start.
			for (int index = 0; index < transform.childCount; index++)
			{
				transform.GetChild(index).gameObject.SetActive(false);
			}
			
			StartCoroutine(WaitForLayout(delegate{
				for (int index = 0; index < transform.childCount; index++)
				{
					transform.GetChild(index).gameObject.SetActive(true);
				}
			}));
		}

		private void Update()
		{
			if( _fitter == null )
			{
				return;
			}

			if (_fitter.aspectMode == AspectRatioFitter.AspectMode.HeightControlsWidth)
			{
				// Example: height 100 and ratio 1.5 give a preferred width of 150.
				float value = _rectTransform.rect.height * _fitter.aspectRatio;
				if (preferredWidth != value)
				{
					preferredWidth = value;
				}
			}
			else if (_fitter.aspectMode == AspectRatioFitter.AspectMode.WidthControlsHeight)
			{
				// Example: width 300 and ratio 1.5 give a preferred height of 200. Any other
				// aspect mode leaves both preferred sizes as they are.
				float value = _rectTransform.rect.width / _fitter.aspectRatio;
				if (preferredHeight != value)
				{
					preferredHeight = value;
				}
			}
		}
		#endregion
		
		private IEnumerator WaitForLayout(System.Action onComplete)
		{
			yield return null;
			
			onComplete();
		}
	}
}
