/*
 * Pairs an ID with a mutable list of command objects.
 */
using UnityEngine;
using System.Collections.Generic;


namespace BELNEZA.Simulation
{    
    public class AIProgramModules
    {
        public string ID;
        public List<AICommandBase> Commands = new List<AICommandBase>();
    }
}
