/*
 * Turns an agent's current program state into the list of AI commands it will run.
 * BuildCommandList parses the game's data-driven programs once into static tables. If the agent
 * data names a ProgramID, it hands off to AIProgramReader; otherwise it joins every stored program
 * whose state matches and whose conditions pass. When that yields nothing, hard-coded builders put
 * together a default list for the DEPLOY, SPAWN, ACT or DEATH state from the agent's data fields.
 * Jump commands are built with the list length at the point where their group or program starts,
 * so their numeric targets read as positions counted from there.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

namespace BELNEZA.Simulation
{
    public static class AIProgramHelper
    {
        /// <summary>
        /// Parsed key/value commands per program, filled once by ParseAllModules; this table being
        /// non-empty is what marks parsing as done.
        /// </summary>
        private static Dictionary<AIProgramData, List<AIKeyValue>> _programLib = new Dictionary<AIProgramData, List<AIKeyValue>>();
        /// <summary>
        /// Conditions built from a program's AndConditions and OrConditions lists; a program with
        /// no usable condition has no entry here, so it always matches while UseLegacyProgram is
        /// false.
        /// </summary>
        private static Dictionary<AIProgramData, AIProgramConditionWrapper> _programConditions = new Dictionary<AIProgramData, AIProgramConditionWrapper>();
        /// <summary>
        /// Conditions built from a program's single Condition list and And flag, consulted only
        /// when UseLegacyProgram is true; a missing entry again means no filter.
        /// </summary>
        private static Dictionary<AIProgramData, AIProgramConditionWrapper> _programConditionsOld = new Dictionary<AIProgramData, AIProgramConditionWrapper>();
        private static bool _parsed = false;
        /// <summary>
        /// Read by BuildCommandList on each call, so changing it affects only lists built
        /// afterwards.
        /// </summary>
        public static bool UseLegacyProgram = false;
        /// <summary>
        /// Scans the types of every assembly loaded in the current domain and maps each
        /// AICommandsAttribute found to its Label; Dictionary.Add throws if two types carry the
        /// same Label.
        /// </summary>
        public static Dictionary<string, AICommandsAttribute> FindCommands()
        {
            Dictionary<string, AICommandsAttribute> dictionary = new Dictionary<string, AICommandsAttribute>();
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly asm in assemblies)
            {
                Type[] types = asm.GetTypes();
                foreach (Type tp in types)
                {
                    Attribute customAttribute = Attribute.GetCustomAttribute(tp, typeof(AICommandsAttribute));
                    if (customAttribute != null)
                    {
                        AICommandsAttribute val = (AICommandsAttribute)customAttribute;
                        dictionary.Add(val.Label, val);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// ParseAllModules runs before anything else, even on the ProgramID path, so the static
        /// tables are ready either way. A non-empty ProgramID wins outright, and the state name is
        /// passed in lower case, so DEPLOY becomes "deploy".
        /// </summary>
        public static List<AICommandBase> BuildCommandList(AIRegisters reg)
        {
            ParseAllModules();
            AIAgent.ProgramStates programStates = (AIAgent.ProgramStates)reg.ProgramIndex;
            if (!string.IsNullOrEmpty(reg.Data.ProgramID))
            {
                return AIProgramReader.GetAICommands(reg.Data, programStates.ToString().ToLower());
            }
            // Data-driven programs come next; only an empty result falls through to the hard-coded
            // modules below.
            List<AICommandBase> list = CreateProgramForState(reg, UseLegacyProgram);
            if (list.Count < 1)
            {
                List<AICommandBase> commands = new List<AICommandBase>();
                // A state outside these four cases leaves commands empty, so an empty list is
                // returned.
                switch ((AIAgent.ProgramStates)reg.ProgramIndex)
                {
                    case AIAgent.ProgramStates.DEPLOY:
                        BuildModule_Deploy(reg, commands);
                        break;
                    case AIAgent.ProgramStates.SPAWN:
                        BuildModule_Spawn(reg, commands);
                        break;
                    case AIAgent.ProgramStates.ACT:
                        BuildModule_Act(reg, commands);
                        break;
                    case AIAgent.ProgramStates.DEATH:
                        BuildModule_Death(reg, commands);
                        break;
                }
                list = commands;
            }
            return list;
        }

        /// <summary>
        /// Formats the items one per line, each prefixed with its index, so two items give "0: a"
        /// and "1: b" on separate lines.
        /// </summary>
        private static string PrintList<T>(List<T> arg0)
        {
            string text = string.Empty;
            for (int i = 0; i < arg0.Count; i++)
            {
                text += i + ": " + arg0[i].ToString() + "\n";
            }

            return text;
        }

        /// <summary>
        /// Fires event 4, waits Data.DeployTime seconds, then switches to program index 1.
        /// </summary>
        private static void BuildModule_Deploy(AIRegisters reg, List<AICommandBase> commands)
        {
            commands.Add(new AICommand_Event(4));
            commands.Add(new AICommand_WaitInSeconds(reg.Data.DeployTime));
            commands.Add(new AICommand_ChangeProg(1));
        }

        /// <summary>
        /// Fires event 8, then adds optional groups in a fixed order: unit spawning when
        /// SpawnOnSpawnUnitID has any entry, area damage when CanCreateDamageOrder allows it for
        /// SPAWN, and interactability for pushable units. It always ends by switching to program
        /// index 2.
        /// </summary>
        private static void BuildModule_Spawn(AIRegisters reg, List<AICommandBase> commands)
        {
            commands.Add(new AICommand_Event(8));
            if (reg.Data.SpawnOnSpawnUnitID.Count > 0)
            {
                BuildGroup_SpawnOnSpawn(reg, commands);
            }

            if (CanCreateDamageOrder(reg.Data, AIAgent.ProgramStates.SPAWN))
            {
                BuildGroup_SpawnDamage(reg, commands);
            }

            // Pushable units with Lifetime 0 get BuildGroup_SpellPush in the ACT module instead,
            // when their MoveType is 3, so the two checks split on Lifetime.
            if (reg.Data.CanPush == 1 && reg.Data.Lifetime != 0)
            {
                commands.Add(new AICommand_SetInteractable(1));
            }

            commands.Add(new AICommand_ChangeProg(2));
        }

        /// <summary>
        /// Stacks groups into one list in this order: attack, movement, spell handling, spawning
        /// and energy gain. Groups built later see a nonzero commands.Count. That shifts the offset
        /// their jump targets count from and, for attack and move, turns their first slot from a
        /// label into a jump.
        /// </summary>
        private static void BuildModule_Act(AIRegisters reg, List<AICommandBase> commands)
        {
            if (reg.Data.HitSpeed > 0)
            {
                BuildGroup_Attack(reg, commands);
            }

            if (reg.Data.MoveType == 1 || reg.Data.MoveType == 2)
            {
                BuildGroup_Move(reg, commands);
            }

            if (reg.Data.MoveType == 3)
            {
                // For MoveType 3, direct damage is added only when the unit has Damage and no
                // HitSpeed; a push window and an immediate end are added only when Lifetime is 0.
                if (reg.Data.Damage > 0 && reg.Data.HitSpeed == 0)
                {
                    BuildGroup_SpellDamage(reg, commands);
                }

                if (reg.Data.CanPush == 1 && reg.Data.Lifetime == 0)
                {
                    BuildGroup_SpellPush(reg, commands);
                }

                if (reg.Data.Lifetime == 0)
                {
                    BuildGroup_SpellEnd(reg, commands);
                }
            }

            if (reg.Data.SpawnUnitID.Count > 0)
            {
                BuildGroup_SpawnOnAct(reg, commands);
            }

            if (reg.Data.EnergyGenerationTime > 0)
            {
                BuildGroup_GainEnergy(reg, commands);
            }

            // If no group was added, a unit with positive Lifetime gets a lone label, while
            // Lifetime 0 or below switches straight to program index 3.
            if (commands.Count < 1)
            {
                if (reg.Data.Lifetime > 0)
                {
                    commands.Add(new AICommand_Label());
                }
                else
                {
                    commands.Add(new AICommand_ChangeProg(3));
                }
            }
        }

        /// <summary>
        /// Fires event 2, optionally spawns units, waits RemoveTime, applies death damage,
        /// deactivates, waits DestroyTime, then destroys. Waits are added only for positive times,
        /// so a zero time drops the wait rather than waiting zero seconds.
        /// </summary>
        private static void BuildModule_Death(AIRegisters reg, List<AICommandBase> commands)
        {
            commands.Add(new AICommand_Event(2));
            if (reg.Data.SpawnOnDeathUnitID.Count > 0)
            {
                BuildGroup_SpawnOnDeath(reg, commands);
            }

            if (reg.Data.RemoveTime > 0)
            {
                commands.Add(new AICommand_WaitInSeconds(reg.Data.RemoveTime));
            }

            if (CanCreateDamageOrder(reg.Data, AIAgent.ProgramStates.DEATH))
            {
                BuildGroup_DeathDamage(reg, commands);
            }

            commands.Add(new AICommand_Deactivate());
            if (reg.Data.DestroyTime > 0)
            {
                commands.Add(new AICommand_WaitInSeconds(reg.Data.DestroyTime));
            }

            commands.Add(new AICommand_Destroy());
        }

        /// <summary>
        /// Spawns with argument 1 here; the on-act and on-death groups use 2 and 3.
        /// </summary>
        private static void BuildGroup_SpawnOnSpawn(AIRegisters reg, List<AICommandBase> commands)
        {
            commands.Add(new AICommand_Spawn(1));
        }

        private static void BuildGroup_SpawnOnDeath(AIRegisters reg, List<AICommandBase> commands)
        {
            commands.Add(new AICommand_Spawn(3));
        }

        /// <summary>
        /// Positions counted from count: 0 Target, 1 range check against SplashDiameter, 2
        /// jump-if-zero to 8. Slot 8 is the first one after this group's eight entries, so a zero
        /// range result skips the damage, both waits and event 13.
        /// </summary>
        private static void BuildGroup_SpellDamage(AIRegisters reg, List<AICommandBase> commands)
        {
            int count = commands.Count;
            commands.Add(new AICommand_Target());
            commands.Add(new AICommand_IsInRange(reg.Data.SplashDiameter));
            commands.Add(new AICommand_GotoZ(8, count));
            commands.Add(new AICommand_RegisterDamage());
            commands.Add(new AICommand_WaitInSeconds(reg.Data.SpellTime));
            commands.Add(new AICommand_WaitProjectile());
            commands.Add(new AICommand_Event(13));
            commands.Add(new AICommand_WaitInSeconds(reg.Data.SpellEndTime));
        }

        private static void BuildGroup_SpellPush(AIRegisters reg, List<AICommandBase> commands)
        {
            // Keeps the unit interactable for CustomTime seconds, then switches interactability
            // off again.
            commands.Add(new AICommand_SetInteractable(1));
            commands.Add(new AICommand_WaitInSeconds(reg.Data.CustomTime));
            commands.Add(new AICommand_SetInteractable(0));
        }

        private static void BuildGroup_SpellEnd(AIRegisters reg, List<AICommandBase> commands)
        {
            // Kills the unit and moves to program index 3.
            commands.Add(new AICommand_Kill());
            commands.Add(new AICommand_ChangeProg(3));
        }

        /// <summary>
        /// Five entries from count: target, event 23, range check against DeathDamageDiameter,
        /// jump-if-zero to 5 (just past the group) and damage. Damage is registered only when the
        /// range check is nonzero.
        /// </summary>
        private static void BuildGroup_DeathDamage(AIRegisters reg, List<AICommandBase> commands)
        {
            int count = commands.Count;
            commands.Add(new AICommand_Target());
            commands.Add(new AICommand_Event(23));
            commands.Add(new AICommand_IsInRange(reg.Data.DeathDamageDiameter));
            commands.Add(new AICommand_GotoZ(5, count));
            commands.Add(new AICommand_RegisterDamage());
        }

        private static void BuildGroup_SpawnDamage(AIRegisters reg, List<AICommandBase> commands)
        {
            // Same layout as the death damage group, using event 22 and the spawn damage diameter as
            // the range.
            int count = commands.Count;
            commands.Add(new AICommand_Target());
            commands.Add(new AICommand_Event(22));
            commands.Add(new AICommand_IsInRange(reg.Data.SpawnDamageDiameter));
            commands.Add(new AICommand_GotoZ(5, count));
            commands.Add(new AICommand_RegisterDamage());
        }

        /// <summary>
        /// Positions from count: two labels, a subroutine check, a jump-if-zero to 7, a spawn with
        /// argument 2, and a subroutine set with SpawnFrequency; the local id only carries the jump
        /// target.
        /// </summary>
        private static void BuildGroup_SpawnOnAct(AIRegisters reg, List<AICommandBase> commands)
        {
            int id = 7;
            int count = commands.Count;
            commands.Add(new AICommand_Label());
            commands.Add(new AICommand_Label());
            commands.Add(new AICommand_CheckSubroutine());
            commands.Add(new AICommand_GotoZ(id, count));
            commands.Add(new AICommand_Spawn(2));
            commands.Add(new AICommand_SetSubroutine(reg.Data.SpawnFrequency));
        }

        /// <summary>
        /// Positions from count: 0 and 1 labels, 2 timer check against EnergyGenerationTime, 3
        /// jump-if-nonzero to 6, 4 timer count, 5 jump to 9, 6 energy gain, 7 timer clear. A
        /// nonzero check goes straight to the gain-and-clear pair; otherwise the timer counts and
        /// control jumps to 9.
        /// </summary>
        private static void BuildGroup_GainEnergy(AIRegisters reg, List<AICommandBase> commands)
        {
            int id = 9;
            int count = commands.Count;
            commands.Add(new AICommand_Label());
            commands.Add(new AICommand_Label());
            commands.Add(new AICommand_CheckTimer(reg.Data.EnergyGenerationTime));
            commands.Add(new AICommand_GotoNZ(6, count));
            commands.Add(new AICommand_CountTimer());
            commands.Add(new AICommand_Goto(id, count));
            commands.Add(new AICommand_GainEnergy());
            commands.Add(new AICommand_ClearTimer());
        }

        /// <summary>
        /// Two labels followed by a health tick that takes Lifetime as its parameter.
        /// </summary>
        private static void BuildGroup_TickHealth(AIRegisters reg, List<AICommandBase> commands)
        {
            int count = commands.Count;
            commands.Add(new AICommand_Label());
            commands.Add(new AICommand_Label());
            commands.Add(new AICommand_TickHealth(reg.Data.Lifetime));
        }

        /// <summary>
        /// Builds the attack loop of 25 slots; num (25) and num2 (26) are the targets of its
        /// unconditional jumps. Counting from count, the zero-jumps go to 19 (move-type check) when
        /// out of Sight, to 24 when out of Range, to 11 (damage) when ScanPreviousHordeAgentAttack
        /// is 0, and to 18 after a zero attack delay or when DieOnAttack is 0.
        /// </summary>
        private static void BuildGroup_Attack(AIRegisters reg, List<AICommandBase> commands)
        {
            int num = 25;
            int num2 = 26;
            int count = commands.Count;
            // When attack opens the list, slot 0 is a label; when something precedes it, slot 0
            // becomes a jump to 25. Either way the group keeps the same number of slots, so its
            // other targets stay valid.
            if (count == 0)
            {
                commands.Add(new AICommand_Label());
            }
            else
            {
                commands.Add(new AICommand_Goto(num, count));
            }

            commands.Add(new AICommand_Label());
            commands.Add(new AICommand_Target());
            commands.Add(new AICommand_IsInRange(reg.Data.Sight));
            commands.Add(new AICommand_GotoZ(19, count));
            commands.Add(new AICommand_IsInRange(reg.Data.Range));
            commands.Add(new AICommand_GotoZ(24, count));
            commands.Add(new AICommand_GetParameter(reg.Data.ScanPreviousHordeAgentAttack));
            commands.Add(new AICommand_GotoZ(11, count));
            commands.Add(new AICommand_WaitOnOtherUnit());
            // A nonzero result from waiting on another unit jumps to 23, ClearTarget, skipping
            // damage and the attack steps.
            commands.Add(new AICommand_GotoNZ(23, count));
            commands.Add(new AICommand_RegisterDamage());
            commands.Add(new AICommand_AttackDelay());
            commands.Add(new AICommand_GotoZ(18, count));
            commands.Add(new AICommand_AttackEnd());
            commands.Add(new AICommand_GetParameter(reg.Data.DieOnAttack));
            commands.Add(new AICommand_GotoZ(18, count));
            commands.Add(new AICommand_Kill());
            commands.Add(new AICommand_Goto(num, count));
            // A move type above 0 jumps to 23 and skips event 33; move type 0 fires event 33
            // first. Both paths then clear the target and jump to 26.
            commands.Add(new AICommand_GetParameter(reg.Data.MoveType, "MOVE TYPE"));
            commands.Add(new AICommand_IsGT(0, "BUILDING MOVE TYPE"));
            commands.Add(new AICommand_GotoNZ(23, count));
            commands.Add(new AICommand_Event(33));
            commands.Add(new AICommand_ClearTarget());
            commands.Add(new AICommand_Goto(num2, count));
        }

        /// <summary>
        /// Builds the movement loop of 18 slots from count. A nonzero HasTarget jumps to 5,
        /// skipping GetObjective. A ChargeTime of 0, or a nonzero charge state, jumps to 20.
        /// Otherwise the charge timer is checked: a zero result counts it and jumps to 20, and a
        /// nonzero result jumps to 15 to set charge 1 and clear the timer.
        /// </summary>
        private static void BuildGroup_Move(AIRegisters reg, List<AICommandBase> commands)
        {
            int count = commands.Count;
            int num = 19;
            int num2 = 20;
            // As in the attack group, slot 0 is a label or a jump to 19 depending on whether the
            // list was empty, which keeps the slot count fixed.
            if (count == 0)
            {
                commands.Add(new AICommand_Label());
            }
            else
            {
                commands.Add(new AICommand_Goto(num, count));
            }

            commands.Add(new AICommand_Label());
            commands.Add(new AICommand_HasTarget());
            commands.Add(new AICommand_GotoNZ(5, count));
            commands.Add(new AICommand_GetObjective());
            commands.Add(new AICommand_GetMove());
            commands.Add(new AICommand_AddMove());
            commands.Add(new AICommand_GetParameter(reg.Data.ChargeTime));
            commands.Add(new AICommand_GotoZ(num2, count));
            commands.Add(new AICommand_GetChargeState());
            commands.Add(new AICommand_GotoNZ(num2, count));
            commands.Add(new AICommand_CheckTimer(reg.Data.ChargeTime));
            commands.Add(new AICommand_GotoNZ(15, count));
            commands.Add(new AICommand_CountTimer());
            commands.Add(new AICommand_Goto(num2, count));
            commands.Add(new AICommand_SetCharge(1));
            commands.Add(new AICommand_ClearTimer());
            commands.Add(new AICommand_Goto(num2, count));
        }

        /// <summary>
        /// True when the given state has any effect to deliver. That means a positive damage,
        /// freeze, knockback, slow or stun value for that state, or a TransformationSchedule of 1,
        /// 2 or 3 for SPAWN, ACT or DEATH respectively. Any other state returns false.
        /// </summary>
        private static bool CanCreateDamageOrder(AgentData data, AIAgent.ProgramStates state)
        {
            if (state == AIAgent.ProgramStates.SPAWN)
            {
                if (data.SpawnDamage > 0 || data.FreezeDurationOnSpawn > 0 || data.SpawnKnockbackForce > 0 || data.SlowDurationOnSpawn > 0 || data.StunDurationOnSpawn > 0 || data.TransformationSchedule == 1)
                {
                    return true;
                }
            }
            else if (state == AIAgent.ProgramStates.ACT)
            {
                if (data.Damage > 0 || data.FreezeDuration > 0 || data.KnockbackForce > 0 || data.SlowDuration > 0 || data.StunDuration > 0 || data.TransformationSchedule == 2)
                {
                    return true;
                }
            }
            else if (state == AIAgent.ProgramStates.DEATH && (data.DeathDamage > 0 || data.FreezeDurationOnDeath > 0 || data.DeathKnockbackForce > 0 || data.SlowDurationOnDeath > 0 || data.StunDurationOnDeath > 0 || data.TransformationSchedule == 3))
            {
                return true;
            }

            return false;
        }

        private static void ParseAllModules()
        {
            // Once any program is stored, every later call returns here at once. A provider that
            // returns no programs leaves the table empty, so the fetch repeats on each call.
            if (_programLib.Count > 0)
            {
                return;
            }
            List<AIProgramData> aIPrograms = AISystem.Instance.GameDataProvider.GetAIPrograms();
            for (int i = 0; i < aIPrograms.Count; i++)
            {
                AIProgramData aIProgramData = aIPrograms[i];
                // Both condition forms are parsed for each program; a null result stores nothing,
                // which CreateProgramForState treats as always matching.
                AIProgramConditionWrapper aIProgramConditionWrapper = ParseConditionsWrapper(aIProgramData.AndConditions, aIProgramData.OrConditions);
                AIProgramConditionWrapper aIProgramConditionWrapper2 = ParseConditionWrapperOld(aIProgramData.Condition, aIProgramData.And);
                if (aIProgramConditionWrapper != null)
                {
                    _programConditions.Add(aIProgramData, aIProgramConditionWrapper);
                }

                if (aIProgramConditionWrapper2 != null)
                {
                    _programConditionsOld.Add(aIProgramData, aIProgramConditionWrapper2);
                }
                
                List<AIKeyValue> list = new List<AIKeyValue>();
                for (int j = 0; j < aIProgramData.Commands.Count; j++)
                {
                    // Each command string must be KEY:VALUE with exactly one colon. Anything else
                    // is logged with the program ID and its index and skipped, so the commands
                    // after it move up one slot.
                    string[] array = aIProgramData.Commands[j].Split(new char[] { ':' });
                    if (array.Length != 2)
                    {
                        AIDebug.LogError("command string has invalid schema: " + aIProgramData.Commands[j] + "\n" + aIProgramData.ID + " line " + j);
                        continue;
                    }

                    int result = 0;
                    // Newlines are removed from the key only; the value is left as it is.
                    array[0] = array[0].Replace("\n", string.Empty);
                    // A numeric value such as WAIT:3 is stored as an integer; any other value is
                    // kept as text and resolved against the agent's data in CreateProgramForState.
                    if (int.TryParse(array[1], out result))
                    {
                        list.Add(new AIKeyValue(array[0], result));
                    }
                    else
                    {
                        list.Add(new AIKeyValue(array[0], array[1]));
                    }
                }

                // The program is stored even if none of its commands parsed, and that still marks
                // the library as filled.
                _programLib.Add(aIProgramData, list);
            }
        }

        /// <summary>
        /// Parses the newer condition form. Operators are tested in this order: == and != first,
        /// then &gt;= and &lt;=, then &gt; and &lt;. So "Damage&gt;=5" splits into Damage and 5,
        /// not into Damage and =5. Entries that don't give two parts with an integer right side are
        /// dropped; null is returned when both lists are empty or no entry survives.
        /// </summary>
        private static AIProgramConditionWrapper ParseConditionsWrapper(List<string> andConditions, List<string> orConditions)
        {
            if ((andConditions == null || andConditions.Count < 1) && (orConditions == null || orConditions.Count < 1))
            {
                return null;
            }

            // Check reads no And flag: it requires every AndCondition and, when OrConditions
            // exist, at least one of them.
            AIProgramConditionWrapper aIProgramConditionWrapper = new AIProgramConditionWrapper(false);
            for (int i = 0; andConditions != null && i < andConditions.Count; i++)
            {
                string text = string.Empty;
                int result = 0;
                if (andConditions[i].Contains("=="))
                {
                    text = "==";
                }
                else if (andConditions[i].Contains("!="))
                {
                    text = "!=";
                }
                else if (andConditions[i].Contains(">="))
                {
                    text = ">=";
                }
                else if (andConditions[i].Contains("<="))
                {
                    text = "<=";
                }
                else if (andConditions[i].Contains(">"))
                {
                    text = ">";
                }
                else if (andConditions[i].Contains("<"))
                {
                    text = "<";
                }

                string[] array = andConditions[i].Split(new string[] { text }, StringSplitOptions.RemoveEmptyEntries);
                if (array.Length == 2 && int.TryParse(array[1], out result))
                {
                    aIProgramConditionWrapper.AndConditions.Add(new AIProgramCondition(array[0], text, result));
                }
            }

            // Or conditions go through the same operator detection and parsing as the And list
            // above.
            for (int i = 0; orConditions != null && i < orConditions.Count; i++)
            {
                string text = string.Empty;
                int result = 0;
                if (orConditions[i].Contains("=="))
                {
                    text = "==";
                }
                else if (orConditions[i].Contains("!="))
                {
                    text = "!=";
                }
                else if (orConditions[i].Contains(">="))
                {
                    text = ">=";
                }
                else if (orConditions[i].Contains("<="))
                {
                    text = "<=";
                }
                else if (orConditions[i].Contains(">"))
                {
                    text = ">";
                }
                else if (orConditions[i].Contains("<"))
                {
                    text = "<";
                }

                string[] array = orConditions[i].Split(new string[] { text }, StringSplitOptions.RemoveEmptyEntries);
                if (array.Length == 2 && int.TryParse(array[1], out result))
                {
                    aIProgramConditionWrapper.OrConditions.Add(new AIProgramCondition(array[0], text, result));
                }
            }

            if (aIProgramConditionWrapper.AndConditions.Count <= 0 && aIProgramConditionWrapper.OrConditions.Count <= 0)
            {
                return null;
            }

            return aIProgramConditionWrapper;
        }

        /// <summary>
        /// Parses the older single-list form with the same operator rules. The and flag later
        /// decides in CheckOld whether all conditions or any one must hold. Returns null when the
        /// list is empty or no entry parses.
        /// </summary>
        private static AIProgramConditionWrapper ParseConditionWrapperOld(List<string> conditions, bool and)
        {
            if (conditions == null || conditions.Count < 1)
            {
                return null;
            }

            AIProgramConditionWrapper aIProgramConditionWrapper = new AIProgramConditionWrapper(and);
            for (int i = 0; i < conditions.Count; i++)
            {
                string text = string.Empty;
                int result = 0;
                if (conditions[i].Contains("=="))
                {
                    text = "==";
                }
                else if (conditions[i].Contains("!="))
                {
                    text = "!=";
                }
                else if (conditions[i].Contains(">="))
                {
                    text = ">=";
                }
                else if (conditions[i].Contains("<="))
                {
                    text = "<=";
                }
                else if (conditions[i].Contains(">"))
                {
                    text = ">";
                }
                else if (conditions[i].Contains("<"))
                {
                    text = "<";
                }

                string[] array = conditions[i].Split(new string[] { text }, StringSplitOptions.RemoveEmptyEntries);
                if (array.Length == 2 && int.TryParse(array[1], out result))
                {
                    aIProgramConditionWrapper.ConditionsOld.Add(new AIProgramCondition(array[0], text, result));
                }
            }

            if (aIProgramConditionWrapper.ConditionsOld.Count <= 0)
            {
                return null;
            }

            return aIProgramConditionWrapper;
        }

        /// <summary>
        /// Joins every stored program for reg.ProgramIndex whose active condition set passes.
        /// Conditions see the commands gathered so far, so a "count" condition can depend on
        /// earlier programs; count==0, for example, matches only while nothing has been added yet.
        /// </summary>
        private static List<AICommandBase> CreateProgramForState(AIRegisters reg, bool old = false)
        {
            List<AICommandBase> list = new List<AICommandBase>();
            foreach (AIProgramData key in _programLib.Keys)
            {
                if (key.State != reg.ProgramIndex)
                {
                    continue;
                }

                // A program without an entry in the active condition table is not filtered.
                if (!old && _programConditions.ContainsKey(key))
                {
                    AIProgramConditionWrapper aIProgramConditionWrapper = _programConditions[key];
                    if (!aIProgramConditionWrapper.Check(reg.Data, list))
                    {
                        continue;
                    }
                }

                if (old && _programConditionsOld.ContainsKey(key))
                {
                    AIProgramConditionWrapper aIProgramConditionWrapper2 = _programConditionsOld[key];
                    if (!aIProgramConditionWrapper2.CheckOld(reg.Data, list))
                    {
                        continue;
                    }
                }

                // Commands are collected in list2 so that list.Count stays at this program's start
                // offset while its commands are built.
                List<AICommandBase> list2 = new List<AICommandBase>();
                for (int i = 0; i < _programLib[key].Count; i++)
                {
                    // A Bypass program that would open the list has its first command replaced by
                    // a label; placed later in the list, it keeps that command.
                    if (i == 0 && key.Bypass && list.Count == 0)
                    {
                        list2.Add(new AICommand_Label());
                        continue;
                    }

                    int value = 0;
                    // A text value is looked up as an agent attribute by name and its number used
                    // as the parameter; integer values pass straight through.
                    if (_programLib[key][i].ParseFromAgent(out value))
                    {
                        value = AgentUtility.GetAgentAttributeByID(_programLib[key][i].StringValue, reg.Data);
                    }

                    // list.Count is this program's starting index, the offset its jump commands
                    // count their targets from.
                    list2.Add(GetCommandByID(_programLib[key][i].Key, value, list.Count));
                }

                list.AddRange(list2);
            }

            return list;
        }

        /// <summary>
        /// Builds the command for a data label. Only the three jump commands receive commandsCount.
        /// INT ignores the parameter and always uses 1, and commands without a parameter drop it.
        /// An unknown label is logged and yields an AICommand_Error in its place, so the list
        /// length and later offsets don't change.
        /// </summary>
        public static AICommandBase GetCommandByID(string label, int parameter, int commandsCount)
        {
            switch (label)
            {
                case "GOTO":
                    return new AICommand_Goto(parameter, commandsCount);
                case "GOTO_Z":
                    return new AICommand_GotoZ(parameter, commandsCount);
                case "GOTONZ":
                    return new AICommand_GotoNZ(parameter, commandsCount);
                case "WAIT":
                    return new AICommand_WaitInSeconds(parameter);
                case "WAIT_PRJTL":
                    return new AICommand_WaitProjectile();
                case "INT":
                    return new AICommand_Interrupt(1);
                case "LABL":
                    return new AICommand_Label();
                case "GETAISTATE":
                    return new AICommand_GetAIState();
                case "SETAISTATE":
                    return new AICommand_SetAIState(parameter);
                case "CHECK_TIMER":
                    return new AICommand_CheckTimer(parameter);
                case "COUNT_TIMER":
                    return new AICommand_CountTimer();
                case "CLEAR_TIMER":
                    return new AICommand_ClearTimer();
                case "INRANGE":
                    return new AICommand_IsInRange(parameter);
                case "ISLT":
                    return new AICommand_IsLT(parameter);
                case "ISGT":
                    return new AICommand_IsGT(parameter);
                case "ISEQUAL":
                    return new AICommand_IsEqual(parameter);
                case "GETOBJSTATE":
                    return new AICommand_GetObjState();
                case "CHECK_SUB":
                    return new AICommand_CheckSubroutine();
                case "SET_SUB":
                    return new AICommand_SetSubroutine(parameter);
                case "REG_DAMAGE":
                    return new AICommand_RegisterDamage();
                case "CHANGEPROG":
                    return new AICommand_ChangeProg(parameter);
                case "CHANGETARGPROG":
                    return new AICommand_ChangeTargProg(parameter);
                case "SETWAIT":
                    return new AICommand_SetWait(parameter);
                case "TICK_HP":
                    return new AICommand_TickHealth(parameter);
                case "DEACTIVATE":
                    return new AICommand_Deactivate();
                case "SPAWN":
                    return new AICommand_Spawn(parameter);
                case "CLEAR_TARG":
                    return new AICommand_ClearTarget();
                case "ATK_DELAY":
                    return new AICommand_AttackDelay();
                case "ATK_END":
                    return new AICommand_AttackEnd();
                case "SET_INTERACT":
                    return new AICommand_SetInteractable(parameter);
                case "KILL":
                    return new AICommand_Kill();
                case "TARG":
                    return new AICommand_Target();
                case "HAS_TARG":
                    return new AICommand_HasTarget();
                case "GETMOVE":
                    return new AICommand_GetMove();
                case "ADDMOVE":
                    return new AICommand_AddMove();
                case "GETOBJ":
                    return new AICommand_GetObjective();
                case "SET_CHARGE":
                    return new AICommand_SetCharge(parameter);
                case "WAIT_UNIT":
                    return new AICommand_WaitOnOtherUnit();
                case "GET_PARAM":
                    return new AICommand_GetParameter(parameter);
                case "EVENT":
                    return new AICommand_Event(parameter);
                case "DESTROY":
                    return new AICommand_Destroy();
                case "GET_CHARGE":
                    return new AICommand_GetChargeState();
                case "GAIN_ENERGY":
                    return new AICommand_GainEnergy();
                case "MULTITARG":
                    return new AICommand_Multitarget();
                case "NOTEQUAL":
                    return new AICommand_NotEqual(parameter);
                case "REG_DISTANCE":
                    return new AICommand_RegisterDistance();
                default:
                    {
                        AIDebug.LogError(">>> could not find: " + label + " command\n");
                        return new AICommand_Error();
                    }
            }
        }

        /// <summary>
        /// Equality here is by ToString text alone.
        /// </summary>
        public static bool Compare(AICommandBase arg0, AICommandBase arg1)
        {
            return string.Equals(arg0.ToString(), arg1.ToString());
        }

        /// <summary>
        /// Holds one program's parsed conditions; which list gets filled depends on which parser
        /// built it.
        /// </summary>
        public class AIProgramConditionWrapper
        {
            public List<AIProgramCondition> AndConditions = new List<AIProgramCondition>();
            public List<AIProgramCondition> OrConditions = new List<AIProgramCondition>();
            public List<AIProgramCondition> ConditionsOld = new List<AIProgramCondition>();

            public bool And;
            public AIProgramConditionWrapper(bool and)
            {
                And = and;
            }

            /// <summary>
            /// Every AndCondition must pass. After that, an empty OrConditions list passes;
            /// otherwise at least one of its entries must. For example, And [a] with Or [b, c]
            /// passes when a holds and either b or c holds.
            /// </summary>
            public bool Check(AgentData data, List<AICommandBase> list)
            {
                for (int i = 0; i < AndConditions.Count; i++)
                {
                    if (!AndConditions[i].Check(data, list))
                    {
                        return false;
                    }
                }

                bool result = OrConditions.Count == 0;
                for (int i = 0; i < OrConditions.Count; i++)
                {
                    if (OrConditions[i].Check(data, list))
                    {
                        result = true;
                        break;
                    }
                }

                return result;
            }

            /// <summary>
            /// With And true, the first failure returns false and a full pass returns true. With
            /// And false, the first success returns true and no success returns false.
            /// </summary>
            public bool CheckOld(AgentData data, List<AICommandBase> list)
            {
                for (int i = 0; i < ConditionsOld.Count; i++)
                {
                    if (ConditionsOld[i].Check(data, list))
                    {
                        if (!And)
                        {
                            return true;
                        }
                    }
                    else if (And)
                    {
                        return false;
                    }
                }

                return And;
            }
        }

        /// <summary>
        /// One comparison of an agent attribute, looked up by id, against an integer.
        /// </summary>
        public class AIProgramCondition
        {
            private string _lookupID;

            private int _value;

            private string _comparer;

            public AIProgramCondition(string id, string comparer, int value)
            {
                _lookupID = id;
                _comparer = comparer;
                _value = value;
            }

            /// <summary>
            /// The special id "count" replaces the looked-up attribute with the number of commands
            /// already gathered. Any comparer not listed below, including ==, tests for equality.
            /// </summary>
            public bool Check(AgentData data, List<AICommandBase> list)
            {
                int num = AgentUtility.GetAgentAttributeByID(_lookupID, data);
                if (_lookupID == "count")
                {
                    num = list.Count;
                }

                switch (_comparer)
                {
                    case ">=":
                        return num >= _value;
                    case "<=":
                        return num <= _value;
                    case ">":
                        return num > _value;
                    case "<":
                        return num < _value;
                    case "!=":
                        return num != _value;
                    default:
                        return num == _value;
                }
            }
        }

        /// <summary>
        /// One parsed command: a key with either a text value or an integer value. Whichever value
        /// the chosen constructor doesn't set stays null or 0.
        /// </summary>
        public class AIKeyValue
        {
            public string Key { get; private set; }

            public string StringValue { get; private set; }

            public int IntValue { get; private set; }

            public AIKeyValue(string key, string value)
            {
                Key = key;
                StringValue = value;
            }

            public AIKeyValue(string key, int value)
            {
                Key = key;
                IntValue = value;
            }

            /// <summary>
            /// Returns true with value 0 when a text value is present, telling the caller to
            /// resolve it from the agent; otherwise returns false with the integer. For example,
            /// WAIT:3 gives false and 3.
            /// </summary>
            public bool ParseFromAgent(out int value)
            {
                value = 0;
                if (!string.IsNullOrEmpty(StringValue))
                {
                    return true;
                }

                value = IntValue;
                return false;
            }
        }
    }
}
