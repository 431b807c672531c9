/*
 * Plays a movie by instantiating a prefab from Resources, fitting its screen into a camera-space
 * canvas and loading the file into the prefab's media controller. When the controller reports
 * ready, the UI and main cameras are switched off after one fixed update. When it ends or is
 * skipped, the prefab is destroyed, cameras that had been switched off are re-enabled, unused
 * assets are unloaded and the callback learns whether it was skipped. While m is set, new
 * PlayMovie calls are ignored.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;

public class MoviePlayer : MonoBehaviour
{
	private MediaPlayerCtrl m;

	private static MoviePlayer _instance;

	public static MoviePlayer Instance
	{
		get
		{
			return _instance;
		}
	}

	Action<bool> callback;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}
	public void MovieEnd()
	{
		if (m != null)
		{
			// Handlers are detached before the prefab root (the screen's parent) is destroyed.
			// Clearing m lets PlayMovie accept the next movie.
			m.OnReady -= MovieStart;
			m.OnEnd -= MovieEnd;
			Destroy(m.transform.parent.gameObject);
			m = null;
		}

		if (_skipObject != null)
		{
			Destroy(_skipObject);
		}

		// Only cameras that _movieStart found enabled and switched off are re-enabled here.
		if (_uiCamOn && WindowsManager.Instance != null && WindowsManager.Instance.GetUICamera() != null)
		{
			WindowsManager.Instance.GetUICamera().enabled = true;
		}

		if (_superCamOn && SuperCamManager.Instance != null && SuperCamManager.Instance.MainCamera != null && SuperCamManager.Instance.MainCamera.Cam != null)
		{
			SuperCamManager.Instance.MainCamera.Cam.enabled = true;
		}

		Resources.UnloadUnusedAssets();

		if(callback != null)
		{
			// The callback receives true only when MovieSkipEnd caused the end.
			callback(skipped);
		}
	}

	GameObject _skipObject;
	ButtonBaseController _skipButton;
	float _timeSinceTouch;

	public void PlayMovie(string movieFile, Action<bool> cb, bool showSkip = false)
	{
		skipped = false;
		// A call made while a movie is loaded returns here without touching the callback or
		// loading anything.
		if (m != null)
		{
			return;
		}
		callback = cb;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		GameObject mv = Resources.Load<GameObject>("MoviePlayerGroup");
		GameObject mvInstance = GameObject.Instantiate(mv);

		// Setup the player control
		m = mvInstance.GetComponentInChildren<MediaPlayerCtrl>();

		// Setup the needed Canvas and camera stuff
		GameObject mvScreen = mvInstance.transform.Find("MoviePlayerScreen").gameObject;
		var mvAspectFitter = mvScreen.AddComponent<AspectRatioFitter>();
		mvAspectFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
		// 0.5625 is 9/16, so with HeightControlsWidth the width becomes 0.5625 times the height.
		mvAspectFitter.aspectRatio = 0.5625f;
		var mvCanvas = mvScreen.AddComponent<Canvas>();
		mvCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		mvCanvas.worldCamera = mvInstance.GetComponentInChildren<Camera>();
		var mvScaler = mvScreen.AddComponent<CanvasScaler>();
		mvScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		mvScaler.referenceResolution = new Vector2(800f, 600f);
		mvScreen.transform.GetComponent<RectTransform>().localPosition = Vector3.zero;
		mvScreen.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		mvScreen.transform.localScale = Vector3.one;

		// Finish player setup
		m = mvScreen.GetComponent<MediaPlayerCtrl>();
		m.Load(movieFile);
		m.OnReady += MovieStart;
		m.OnEnd += MovieEnd;
	}

	private bool skipped = false;

	public void MovieSkipEnd()
	{
		skipped = true;
		MovieEnd();
	}

	public void MovieStart()
	{
		StartCoroutine(_movieStart());
	}

	private bool _uiCamOn;
	private bool _superCamOn;

	public IEnumerator _movieStart()
	{
		// Cameras are checked and hidden after the next fixed update rather than inside the ready
		// event.
		yield return new WaitForFixedUpdate();
		if (WindowsManager.Instance != null && WindowsManager.Instance.GetUICamera() != null && WindowsManager.Instance.GetUICamera().enabled == true)
		{
			_uiCamOn = true;
			WindowsManager.Instance.GetUICamera().enabled = false;
		}
		if (SuperCamManager.Instance != null && SuperCamManager.Instance.MainCamera != null && SuperCamManager.Instance.MainCamera.Cam != null && SuperCamManager.Instance.MainCamera.Cam.enabled == true)
		{
			_superCamOn = true;
			SuperCamManager.Instance.MainCamera.Cam.enabled = false;
		}

		// MovieEnd may have cleared m during the wait, and then nothing is played.
		if (m != null)
		{
			m.Play();
		}
	}

	private IEnumerator SkipButtonRoutine()
	{
		// Any touch, left click or Escape release resets the idle timer and, if the skip button is
		// hidden, shows it.
		while (_skipButton != null)
		{
			if (Input.touchCount > 0 || Input.GetMouseButtonDown(0) || Input.GetKeyUp(KeyCode.Escape) == true)
			{
				_timeSinceTouch = 0f;
				if (!_skipButton.gameObject.activeSelf)
				{
					StartCoroutine(ShowSkipButton());
				}
			}
			yield return null;
		}
	}

	private IEnumerator ShowSkipButton()
	{
		if (_skipButton != null && !_skipButton.gameObject.activeSelf)
		{
			_skipButton.gameObject.SetActive(true);
		}
		// The button stays visible until 3 seconds pass with no input, because SkipButtonRoutine
		// zeroes _timeSinceTouch on each input.
		while (_timeSinceTouch < 3f)
		{
			_timeSinceTouch+=Time.deltaTime;
			yield return null;
		}
		if (_skipButton != null && _skipButton.gameObject.activeSelf)
		{
			_skipButton.gameObject.SetActive(false);
		}
	}
}
