/*
 * Defers a damage order to its scheduled tick; on execution it logs the target, source and damage
 * and hands the order to AISystem.RegisterDamageOrder.
 */
using System.Collections.Generic;

namespace BELNEZA.Simulation
{
    public class DamageAISystemCommand : BaseAISystemCommand
    {
        public AIDamageOrder _damageOrder;

        /// <summary>
        /// The slot is taken from the order's source, so damageOrder and its Source must be
        /// non-null; both event lists default to null.
        /// </summary>
        public DamageAISystemCommand(AIDamageOrder damageOrder, int tick, AISystem aiSystem, List<AIEvent> onEnqueueEvents = null, List<AIEvent> onExecuteEvents = null) : 
            base(tick, damageOrder.Source.Slot, aiSystem, onEnqueueEvents, onExecuteEvents)
        {
            this._damageOrder = damageOrder;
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
            AISystem.AddLambdaLog("EXECUTING DAMAGE COMMAND TARGET_ID [" + this._damageOrder.TargetID + "] SOURCE ID [" + this._damageOrder.SourceID + "] DAMAGE ["+ this._damageOrder.DamageConfig.Damage +"] CURRENT TICK IS " + AISystem.Instance.TotalTicks);
            _aiSystem.RegisterDamageOrder(this._damageOrder);
        }
    }
}
