/*
 * Base type for queued simulation commands: each carries its scheduled tick, owning slot, the
 * AISystem it acts on and optional event lists, and subclasses override Execute to do their work.
 * Only type_name, slot and tick go through JSON; the events, the executed flag and the system
 * reference are skipped.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BELNEZA.Simulation
{
    [Serializable]
    public class BaseAISystemCommand
    {
        [JsonIgnore]
        public List<AIEvent> OnEnqueueEvents;

        [JsonIgnore]
        public List<AIEvent> OnExecuteEvents;

        [JsonProperty("type_name")]
        public string TypeName = "NONE";

        [JsonProperty("slot")]
        public int Slot;

        [JsonIgnore]
        public bool AlreadyExecuted;

        [JsonProperty("tick")]
        public int Tick;

        /// <summary>
        /// Excluded from both kinds of serialization, so a deserialized command has no system
        /// reference until one is assigned.
        /// </summary>
        [NonSerialized, JsonIgnore]
        public AISystem _aiSystem;

        public BaseAISystemCommand() { }

        public BaseAISystemCommand(int tick, int slot, AISystem aiSystem, List<AIEvent> onEnqueueEvents, List<AIEvent> onExecuteEvents)
        {
            this.Slot = slot;
            this.Tick = tick;
            this._aiSystem = aiSystem;
            this.OnEnqueueEvents = onEnqueueEvents;
            this.OnExecuteEvents = onExecuteEvents;
        }

        [JsonIgnore]
        public virtual bool CanBeUserGenerated
        {
            get
            {
                return false;
            }
        }

        public virtual void Execute()
        {
            AIDebug.LogError("This should never run");
        }
    }
}
