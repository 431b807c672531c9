using System;
using System.Collections.Generic;
using static OZ.GameplayCommon;
using UnityEngine;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Object = UnityEngine.Object;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Family
// REFERENCE: family
// MODEL_CLASS: FamilyData
// SHARED: False
// CACHE: False
// WRAPPER: FamilyWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;
  using BELNEZA.Keystone;

  //##################################[CLASS_DEFINITION]######################################
  public partial class FamilyData
  {
    //MEMBER_VARIABLES
    [JsonProperty("id")]
    public String ID

                ;
    [JsonProperty("class")]
    public String FamilyClass

                ;
    [JsonProperty("callout")]
    public String Callout

                ;
    [JsonProperty("fid")]
    public String FriendlyName

                ;
    [JsonProperty("showmod")]
    public Boolean ShowModifierIcon

                ;
    [JsonProperty("icon")]
    public List<String> Icon

                ;
    [JsonProperty("desc")]
    public String Description

                ;
  }
}
//###################################[CUSTOM_CODE_EXTENSION]#################################
namespace BELNEZA.Client.Gamedata 
{
    public partial class FamilyData
    {
        public string GetLocalizedName()
        {
            return LocalizationManager.Instance.Localize(FriendlyName);
        }

        public string GetLocalizedDescription()
        {
            return LocalizationManager.Instance.Localize(Description);
        }

        public Sprite GetIcon()
        {
            GameObject asset = AssetManager.Instance.LoadAsset("UI_Bundle/PropertyIcons/"+this.ID+".prefab", AssetManager.AssetStorage.PERMANENT) as GameObject;

            if (asset == null)
            {
            return null;
            }

            return asset.GetComponent<UnityEngine.UI.Image>().sprite;
        }
        
        public Sprite GetModifier()
        {
            GameObject asset = AssetManager.Instance.LoadAsset("UI_Bundle/PropertyIcons/"+this.ID+".prefab", AssetManager.AssetStorage.PERMANENT) as GameObject;

            if (asset == null)
            {
                return null;
            }

            Transform modifierTransform = asset.transform.Find("modifier");
            if (modifierTransform == null)
            {
                return null;
            }

            return modifierTransform.GetComponent<UnityEngine.UI.Image>().sprite;
        }
    }

}

namespace BELNEZA.Client.Gamedata
{
  using Newtonsoft.Json;
  using BELNEZA.Keystone;

  public class PropertyData
  {
    //MEMBER_VARIABLES
    [JsonProperty("id")]
    public String ID;

    [JsonProperty("fam")]
    public String Family { get; private set; }
    [JsonProperty("mtyp")]
    public OZ.GameplayCommon.ModTypes ModType { get; private set; }
    [JsonProperty("ptyp")]
    public OZ.GameplayCommon.PropertyTypes PropertyType { get; private set; }
    [JsonProperty("tid")]
    public String TID { get; private set; }
    [JsonProperty("base_pow")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt BasePower { get; private set; }
    [JsonProperty("max_pow")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt MaxPower { get; private set; }
    [JsonProperty("hitval")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt HitValue { get; private set; }
    [JsonProperty("attribute")]
    public String Attribute { get; private set; }
    [JsonProperty("att_bas")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt AttributeBase { get; private set; }
    [JsonProperty("att_mult")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt AttributeMod { get; private set; }
    [JsonProperty("att_src")]
    public String AttributeSource { get; private set; }
    [JsonProperty("dur")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt Duration { get; private set; }
    [JsonProperty("stack")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt Stack { get; private set; }
    [JsonProperty("hitchance")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt Chance { get; private set; }
    [JsonProperty("crit_rate")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt CritRate { get; private set; }
    [JsonProperty("crit_dmg")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt CritDamage { get; private set; }
    [JsonProperty("precise")]
    public Boolean PreciseHit { get; private set; }
    [JsonProperty("modable")]
    public Boolean CanModAttribute { get; private set; }
    [JsonProperty("mid")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt MightID { get; private set; }
    [JsonProperty("mwt")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt MightWeight { get; private set; }
    [JsonProperty("mmod")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt MightMod { get; private set; }

    public FamilyData GetFamilyData()
    {
        if (String.IsNullOrEmpty(Family))
        {
            return null;
        }

        return GamedataManager.Instance.Gamedata.Families.FindByPK(Family);
    }
  }
}
