/*
 * Adds the move vector to an agent's position on each run, and provides static 2D vector helpers.
 * An agent missing from the registry is not moved and gets Result SUCCESS; a moved agent's Result
 * is left as it was.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("ADDMOVE")]
    public class AICommand_AddMove : AICommandBase
    {
        public AICommand_AddMove()
        {
            Name = "ADDMOVE";
        }


        public override AIRegisters Execute(AIRegisters reg)
        {
            if(!AISystem.Instance.Agents.ContainsKey(reg.AgentID))
            {
                reg.Result = AIAgent.SUCCESS;
                return reg;
            }

            int newX = reg.PosX + reg.MoveX;
            int newY = reg.PosY + reg.MoveY;

            reg.PosX = newX;
            reg.PosY = newY;

            return reg;
        }

        /// <summary>
        /// Negated 2D cross product of a and b: a (1,0) with b (0,1) gives -1 * 1 + 0 * 0 = -1.
        /// </summary>
        public static float AngleDir(float ax, float ay, float bx, float by)
        {
            return -ax * by + ay * bx;
        }

        public static IntVector2 PerpendicularClockwise(IntVector2 v)
        {
            return new IntVector2(-v.Y, v.X);

        }
        

        public static IntVector2 PerpendicularCounterClockwise(IntVector2 v)
        {

            return new IntVector2(v.Y, -v.X);
        }        
    }
}
