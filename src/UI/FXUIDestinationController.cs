/*
 * Receiving end of a flying UI effect, registered with FXUIManager by FXType while enabled.
 * PlayFlyFX takes the curve and duration from the origin, then plays its effect and moves it from
 * the origin to ECParent.
 */
using System;
using UnityEngine;

using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;


namespace UI
{
	[Serializable]
	public class FXUIDestinationController : FXUIController
	{
		public FXFlyingType FXType;
		public FXUIController FXOnStart;
		public FXUIController FXOnFinish;
		public AnimCurveTool AnimCurveTool;

		private bool _isPlaying = false;

		public bool IsPlaying { get { return _isPlaying; } }


		public void PlayFlyFX(FXUIOriginController origin)
		{
			AnimCurveTool.Curve = origin.AnimCurve;
			AnimCurveTool.Duration = origin.Duration;
			
			if(FXOnStart != null)
			{
				FXOnStart.PlayEC();
			}
			
			Vector3 originPos = origin.transform.position;

			// if the origin is a screen space object, track that aswell
			if(!origin.UICanvas)
			{
				// Origins outside the UI canvas are converted into UI camera space, so both ends
				// of the path share one space.
				originPos = WindowsManager.Instance.SuperCamToUICam(originPos);
			}
			
			PlayEC();
			_isPlaying = true;
			// FXOnFinish plays only if the effect was still running when the animation ended.
			AnimCurveTool.Animate(originPos, ECParent.transform.position , () => { _isPlaying = false; if(_playing) { StopEC(); if(FXOnFinish != null) { FXOnFinish.PlayEC();}}});
		}
		
		protected override void OnEnable()
		{
			FXUIManager.Instance.RegisterFlyingFX(this);
		}
		
		protected override void OnDisable()
		{
			FXUIManager.Instance.UnregisterFlyingFX(this);
		}
		protected override void OnDestroy () {
			base.OnDestroy();
			FXUIManager.Instance.UnregisterFlyingFX(this);
		}
	}
}
