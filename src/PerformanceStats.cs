using BELNEZA.Telemetry;
using UnityEngine;

/// <summary>
/// Measures the frame rate over windows of a few seconds. While AllowTelemetry is set, a window
/// averaging under three quarters of the target frame rate is reported to telemetry.
/// </summary>
public class PerformanceStats : MonoBehaviour
{
	private const float SAMPLE_SECONDS = 5f;
	private const float LOW_FPS_RATIO = 0.75f;

	private static int _targetFPS = 60;

	public static PerformanceStats Instance { get; private set; }

	public bool AllowTelemetry;

	private float _sampleTime;
	private int _sampleFrames;

	void Awake()
	{
		Instance = this;
	}

	public static void SetTargetFPS(int fps)
	{
		_targetFPS = fps;
		Application.targetFrameRate = fps;
	}

	void Update()
	{
		_sampleTime += Time.unscaledDeltaTime;
		_sampleFrames++;
		if (_sampleTime < SAMPLE_SECONDS)
		{
			return;
		}

		float fps = _sampleFrames / _sampleTime;
		_sampleTime = 0f;
		_sampleFrames = 0;
		if (AllowTelemetry && fps < _targetFPS * LOW_FPS_RATIO && TelemetryManager.Instance != null)
		{
			TelemetryManager.Instance.ReportLowFramerate(fps);
		}
	}
}
