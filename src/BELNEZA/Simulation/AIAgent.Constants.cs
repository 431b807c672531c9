namespace BELNEZA.Simulation
{
    /// <summary>
    /// Register values and enums the AI commands compare against.
    /// </summary>
    public partial class AIAgent
    {
        // Result register values: a nonzero result is success/true for GOTONZ and JMPNZ.
        public const int SUCCESS = 1;
        public const int FAIL = 0;
        public const int TRUE = 1;
        public const int FALSE = 0;

        public enum TeamSlot
        {
            SLOT_0 = 0,
            SLOT_1 = 1
        }

        public enum TeamIndices
        {
            TEAM_BLUE = 0,
            TEAM_RED = 1
        }

        public enum ObjectivePaths
        {
            TEAM_0 = 0
        }

        /// <summary>
        /// Objective register values: any tower is 1 or more, the base (king tower) is 4.
        /// </summary>
        public enum Objectives
        {
            OBJ_SPECIFIC = 1,
            OBJ_BASE = 4
        }

        /// <summary>
        /// AgentData.MoveType values: ground units follow the lane path, spells do not move.
        /// </summary>
        public enum MoveTypes
        {
            PATH = 1,
            NOMOVE = 3
        }

        /// <summary>
        /// AgentData.TargetFriendly values: SELF hits both teams, FRIENDLY its own team.
        /// </summary>
        public enum TargetFriendly
        {
            FRIENDLY = 1,
            SELF = 2
        }

        /// <summary>
        /// AIRegisters.AIState values after the sleeping state 0.
        /// </summary>
        public enum AIStates
        {
            ATTACK = 1,
            ATTACK_MOVE = 2
        }
    }
}
