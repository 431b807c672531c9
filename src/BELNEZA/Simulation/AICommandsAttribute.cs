/*
 * Marks a class with the label, integer parameter and category of an AI command; it can be applied
 * at most once per class, and the stat constructors always set the category to STAT.
 */
using System;
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class AICommandsAttribute : System.Attribute
    {
        public string Label = string.Empty;
        public int Parameter;
        public AICommandCategory Category;

        /// <summary>
        /// Category and Parameter keep their defaults here, so only the label is set.
        /// </summary>
        public AICommandsAttribute(string label)
        {
            this.Label = label;

        }
        public AICommandsAttribute(string label, AICommandCategory category)
        {
            this.Label = label;
            this.Category = category;
        }
        /// <summary>
        /// The stat enum is stored as its integer value, so Parameter can hold any stat as a plain
        /// int.
        /// </summary>
        public AICommandsAttribute(string label, StatTypes statType)
        {
            this.Label = label;
            this.Parameter = (int)statType;
            this.Category = AICommandCategory.STAT;
        }
        /// <summary>
        /// Same as the StatTypes overload, for callers that already have the stat as an int; the
        /// value is not checked against StatTypes.
        /// </summary>
        public AICommandsAttribute(string label, int statType)
        {
            this.Label = label;
            this.Parameter = statType;
            this.Category = AICommandCategory.STAT;
        }
        public string GetLabel()
        {
            return Label;
        }
    }
}
