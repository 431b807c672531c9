/*
 * Moves a float toward a target at a constant rate. Lerp sets the target and derives the slope
 * from the remaining distance. Each Update step adds slope times elapsed time and clamps at the
 * target, so it never overshoots.
 */
using UnityEngine;

public class AudioLerper 
{
    private float m_Value = 0f;
    private float m_TargetValue = 0f;
    private float m_Slope = 0f;
    
	// Constructor
	public AudioLerper()
	{ 
    }
    
    public void Lerp(float TargetValue, float Duration)
    {
        if (GetIsLerping() || !Utilities.AreFloatsEqual(m_Value, TargetValue))
        {
            Duration = Mathf.Max(Duration, 0f);
            
            m_TargetValue = TargetValue;
            
            // A zero or negative duration jumps straight to the target instead of dividing by
            // zero.
            if (Utilities.AreFloatsEqual(0f, Duration))
            {
                m_Value = TargetValue;
            }
            else
            {
                // For example, value 0, target 1 and duration 0.5 give a slope of 2 per second.
                m_Slope = (TargetValue - m_Value) / Duration;
            }
        }
    }
    
    public void Update(float TimeDelta)
    {
        if (GetIsLerping())
        {
            m_Value  += m_Slope * TimeDelta;
            
            // The slope's sign picks the clamp direction.
            if (m_Slope > 0f)
            {
                m_Value = Mathf.Min(m_Value, m_TargetValue);
            }
            else
            {
                m_Value = Mathf.Max(m_Value, m_TargetValue);
            } 
        }
    }
    
    public bool GetIsLerping()
    {
        return !Utilities.AreFloatsEqual(m_Value, m_TargetValue);
    }
    
    public float GetValue()
    {
        return m_Value;
    }
    
    public float GetTargetValue()
    {
        return m_TargetValue;
    }
}
