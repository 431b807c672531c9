/*
 * Counts a hazard's triggers and reports, from TriggerCount, whether it is still enabled and how
 * many triggers remain.
 */
using System;
using BELNEZA.Client.Gamedata;

public class HazardController
{
    private int Counter;

    public HazardController(HazardData data)
    {
        HazardData = data;
    }

    public HazardData HazardData
    {
        get;
        private set;
    }

    public void Count()
    {
        Counter++;
    }
    
    public Boolean Enabled()
    {
        if (HazardData.TriggerCount <= 0)
        {
            return true;
        }
        
        return (Counter <= HazardData.TriggerCount);
    }
    
    /// <summary>
    /// A TriggerCount of zero or less means unlimited and returns -1. With TriggerCount 3, Counter
    /// 3 gives 1, and Counter 4 gives 0, which is when Enabled turns false.
    /// </summary>
    public int GetRemaining()
    {
        if (HazardData.TriggerCount <= 0)
        {
            return -1;
        }
        
        return (HazardData.TriggerCount - Counter + 1);
    }
}
