/*
 * Describes one line of a dialogue scene, with its speaker, text, background, the four portrait
 * slots, line speed, effect and slide transitions. Many rows share the same ID, and
 * DialogueWrapper.GetDialogueSequence collects every row for an ID and sorts them by Sequence
 * using CompareTo below.
 */
using System;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
namespace BELNEZA.Client.Gamedata 
{
    public class DialogueData : IComparable<DialogueData>
    {

        //MEMBER_FIELDS
        [JsonProperty ("id")]
        public String ID;
        [JsonProperty ("dialogue")]
        public String Dialogue;
        [JsonProperty ("background")]
        public String Background;
        [JsonProperty ("seq")]
        public Int32 Sequence;
        [JsonProperty ("speaker")]
        public String Speaker;
        [JsonProperty ("port_left_back")]
        public String PortraitLeftBack;
        [JsonProperty ("port_left_front")]
        public String PortraitLeftFront;
        [JsonProperty ("port_right_front")]
        public String PortraitRightFront;
        [JsonProperty ("port_right_back")]
        public String PortraitRightBack;
        [JsonProperty ("line_speed")]
        public Single LineSpeed;
        [JsonProperty ("effect")]
        public String Effect;
        [JsonProperty ("slide_transitions")]
        public List<String> SlideTransitions;
        [JsonProperty ("override_name")]
        public String OverrideName;

        /// <summary>
        /// Orders dialogue lines by ascending Sequence, so sequence 3 compared with 5 returns -2
        /// and sorts first; a null other returns 1, placing nulls before any real line.
        /// </summary>
        public int CompareTo(DialogueData other)
        {
            if (other == null)
            {
                return 1;
            }

            return this.Sequence - other.Sequence;
        }
    }
}
