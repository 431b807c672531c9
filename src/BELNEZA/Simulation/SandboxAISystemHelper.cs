/*
 * Holds process-wide static switches and a monitor index, shared by every caller with no locking.
 * Every flag starts false apart from PrintLog, which starts true.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    public static class SandboxAISystemHelper
    {
        public static bool ShowEvents;
        public static bool ShowTargets;
        public static bool ShowPrograms;
        public static bool ShowRange;
        public static bool ShowDamageOrder;
        public static bool ShowDamageRegister;
        public static bool ShowConfig;
        public static bool ShowDistance;
        public static bool ShowCharge;
        public static bool ShowTimer;
        public static bool ShowLifetime;
        public static bool ShowInteract;
        public static bool ShowDeactivate;
        public static bool ShowMultiplier;
        public static bool ShowSplash;
        public static bool ShowStats;
        public static bool ShowRunning;
        public static bool ShowAnimator;
        public static bool ShowEffects;
        public static bool ShowTransform;
        public static bool ShowKillOrder;
        public static bool ShowDelay;
        public static bool ShowProjectile;
        public static bool ShowPC;
        public static bool ShowStates;
        public static bool ShowCompare;
        /// <summary>
        /// The fields from here on are behavior switches for the sandbox, separate from the Show*
        /// display flags above.
        /// </summary>
        public static bool BotInactive;
        public static bool DontMove;
        public static bool DontTickAgents;
        public static bool InfiniteMana;
        public static bool NoMana;
        public static bool DontLoadServerAI;
        public static bool AllInvincible;
        public static bool OneDamage;
        public static bool TrailerMode;
        public static bool InvertPos;
        /// <summary>
        /// Initialised to an empty string instead of null.
        /// </summary>
        public static string MonitorIndex = string.Empty;
        public static bool PrintLog = true;
    }
}
