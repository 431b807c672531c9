/*
 * Queues a kill order using the order's own tick and slot; Execute does nothing, and the order is
 * read back through GetKillOrder.
 */
using System.Collections.Generic;

namespace BELNEZA.Simulation
{
    public class KillAISystemCommand : BaseAISystemCommand
    {
        public AIKillOrder _killOrder;

        /// <summary>
        /// killOrder is dereferenced in the base-constructor call, so it must not be null.
        /// </summary>
        public KillAISystemCommand(AIKillOrder killOrder, AISystem aiSystem, List<AIEvent> onEnqueueEvents, List<AIEvent> onExecuteEvents) :
            base(killOrder.Tick, killOrder.Slot, aiSystem, onEnqueueEvents, onExecuteEvents)
        {
            this._killOrder = killOrder;
        }

        public override bool CanBeUserGenerated
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
        }

        public AIKillOrder GetKillOrder()
        {
            return _killOrder;
        }
    }
}
