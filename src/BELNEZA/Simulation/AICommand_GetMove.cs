/*
 * Computes the agent's per-tick step toward its current target into MoveX and MoveY. Execute finds
 * the agent and target in the system's agent table and picks a destination: the target itself, or
 * an intermediate point for PATH movers heading to an objective. It scales the unit direction to a
 * grid speed, then by program speed over 100 in fixed-point math. Finally
 * AdjustMoveForSpecialMoves may swap the step for a river jump, and RiverJumpY keeps that jump
 * step between ticks.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GETMOVE", AICommandCategory.STAT)]
    public class AICommand_GetMove : AICommandBase
    {
        public AICommand_GetMove()
        {
            Name = "GETMOVE";
        }

        void AdjustPathFollowForSpecialMoves(AIRegisters reg, ref bool followPath)
        {
        }

        /// <summary>
        /// Applies only to river jumpers with MoveType 1. While the next position is on a river,
        /// the step becomes purely vertical, using a jump step fixed on the first such tick. Once
        /// the next position is off the river, JUMP_END is raised and the stored step is cleared.
        /// </summary>
        void AdjustMoveForSpecialMoves(AIRegisters reg)
        {
            if (reg.Data.CanJumpRiver > 0 && reg.Data.MoveType == 1)
            {
                bool onRiver = AIWorld.OnRiver(reg.PosX, reg.PosY);
                bool nextOnRiver = AIWorld.OnRiver(reg.PosX + reg.MoveX, reg.PosY + reg.MoveY);
                if (nextOnRiver)
                {
                    if (reg.RiverJumpY == 0)
                    {
                        reg.SendEvent(AIEvent.AIEventTypes.JUMP_START);
                        FInt gridSpeed = FInt.Create(reg.CurrentGridSpeed);
                        if (reg.MoveY < 0)
                        {
                            gridSpeed = gridSpeed.Inverse;
                        }

                        FInt programSpeed = FInt.Create(reg.GetProgramSpeed());
                        FInt tickFactor = FInt.Create(100);
                        // Scaled like a normal step, e.g. grid speed 30 at program speed 200 gives
                        // 30 * 200 / 100 = 60.
                        FInt jumpY = gridSpeed * programSpeed / tickFactor;

                        // A result of 0 leaves RiverJumpY at 0, so JUMP_START and this calculation
                        // repeat on the next tick.
                        reg.RiverJumpY = jumpY.IntValue;
                    }

                    
                    reg.MoveX = 0;
                    reg.MoveY = reg.RiverJumpY;
                }
                else if(reg.RiverJumpY != 0)
                {
                    reg.SendEvent(AIEvent.AIEventTypes.JUMP_END);
                    reg.RiverJumpY = 0;
                }
            }
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            // Zeroed first so every early return below leaves the agent standing still.
            reg.SendEvent(AIEvent.AIEventTypes.MOVE);
            reg.MoveX = 0;
            reg.MoveY = 0;
            if (string.IsNullOrEmpty(reg.TargetID) ||
                !AISystem.Instance.Agents.ContainsKey(reg.TargetID) ||//targetInstance is new and has no IDs assigned yet
                !AISystem.Instance.Agents.ContainsKey(reg.AgentID))//agentinstance is new and has no IDs assigned yet
            {
                //its cool its cool, GETOBJ should have built enough of this agents traits for it to be added already
                return reg;
            }
            AIAgent agentInstance = AISystem.Instance.Agents[reg.AgentID];
            AIAgent targetInstance = AISystem.Instance.Agents[reg.TargetID];

            //get target pos
            if (targetInstance == null)
            {
                //nothing to target but im not sure how this ever happens
                reg.Result = AIErrh.Err;
                return reg;
            }
            //highest prio is current target
            int targetX = targetInstance.Registers.PosX;
            int targetY = targetInstance.Registers.PosY;

                //if were following a path, target the end of the path
                if (agentInstance.Registers.Data.MoveType == (int)AIAgent.MoveTypes.PATH)
                {
                    // PATH movers aiming at an objective, while still before the enemy towers,
                    // head for a point 2000 ahead in Y (plus for team 0, minus otherwise). In X
                    // they head halfway toward the objective, or toward the nearest centre lane
                    // offset when the objective is a base.
                    int teamIndex = AISystem.SlotToTeam(reg.Slot);
                    bool followPath = false;
                    //if the target is an objective, make sure every config allows it
                    if (targetInstance.Registers.Objective >= (int)AIAgent.Objectives.OBJ_SPECIFIC)
                    {
                        int pathTargetY = 0;
                        if (AIWorld.BeforeEnemyTowers(teamIndex, reg.PosX, reg.PosY))
                        {
                            pathTargetY = reg.PosY;
                            pathTargetY += teamIndex == (int)AIAgent.ObjectivePaths.TEAM_0 ? 2000 : -2000;
                            followPath = true;
                        }

                        AdjustPathFollowForSpecialMoves(reg, ref followPath);

                        if (followPath)
                        {
                            int cTargX = targetInstance.Registers.PosX;
                            if (targetInstance.Registers.Objective == (int)AIAgent.Objectives.OBJ_BASE)
                            {
                                cTargX = AIWorld.GetClosestCenterLaneXOffset(reg.PosX);
                            }

                            // E.g. PosX 400 with the objective at 1000 gives 400 + 600 / 2 = 700.
                            int myTarg = reg.PosX + (cTargX - reg.PosX) / 2;
                            // The path point replaces the target position only if either of its
                            // coordinates is positive.
                            if (myTarg > 0 || pathTargetY > 0)
                            {
                                targetX = myTarg;
                                targetY = pathTargetY;
                            }
                        }
                    }
                }
                int dX = targetX - reg.PosX;
                int dY = targetY - reg.PosY;
                // Within one unit on both axes counts as arrived: Result 0 and no movement. This
                // also keeps targDist non-zero for the divisions below.
                if (System.Math.Abs(dX) <= 1 && System.Math.Abs(dY) <= 1)
                {
                    reg.Result = 0;
                    return reg;
                }

            FIntVector2 moveDir = new FIntVector2(dX, dY);
            FInt targDist = FIntVector2.Length(moveDir);

            // A charging agent uses ChargeMoveSpeed unless it is zero or negative.
            int speed = reg.Charge == 1 ? reg.Data.ChargeMoveSpeed : reg.Data.MoveSpeed;
            if (reg.Charge == 1 && reg.Data.ChargeMoveSpeed <= 0)
            {
                speed = reg.Data.MoveSpeed;
            }

            int grid = AgentUtility.MoveSpeed.GetGridSpeed(speed);
            reg.CurrentGridSpeed = grid;

            FIntVector2 outMove = moveDir;
            
            // Scaling by grid and then dividing by the length gives a vector of length grid, e.g.
            // delta (300, 400) has length 500, so grid 10 gives (6, 8).
            outMove.X *= FInt.Create(grid);
            outMove.Y *= FInt.Create(grid);
            outMove.X /= targDist;
            outMove.Y /= targDist;

            FInt tickF = FInt.Create(reg.GetProgramSpeed());
            FInt divtickF = FInt.Create(100);
            // Program speed acts as a percentage, e.g. (6, 8) at program speed 150 becomes (9,
            // 12).
            FInt tickDelta = outMove.X * tickF / divtickF;
            reg.MoveX = tickDelta.IntValue;
            tickDelta = outMove.Y * tickF / divtickF;
            reg.MoveY = tickDelta.IntValue;

                // Runs last so a river jump overrides the computed step.
                AdjustMoveForSpecialMoves(reg);

                return reg;
            
        }
    }
}
