/*
 * Holds a set of shader parameter values, each paired with a b_ flag marking whether that value
 * should override the material. Values are read from a Material, written back to a Material or a
 * MaterialPropertyBlock, and blended between two instances by LerpTo. The integer property IDs are
 * static and shared by every instance. CopyFromMaterial fills them through SetupPropIDs, and the
 * property-block path reads them but does not set them up, so SetupPropIDs must have run once
 * before CopyToMaterialPropertyBlock. Each colour also keeps a Gradient, and LerpTo samples it at
 * a given time to pick the target colour.
 */
using UnityEngine;

[System.Serializable]
public class MaterialProperties
{
	public MaterialProperties()
	{
		
	}
	
	/// <summary>
	/// Looks up each shader property name once; the static flag makes later calls from any instance
	/// return at once.
	/// </summary>
	public void SetupPropIDs()
	{
		if (!haveSetupPropIDs)
		{
			PropID_NL 					= Shader.PropertyToID("_NL");
			PropID_NL2 					= Shader.PropertyToID("_NL2");
			PropID_NormalMapIntensity 	= Shader.PropertyToID("_NormalMapIntensity");
			PropID_DiffuseIntensity 	= Shader.PropertyToID("_DiffuseIntensity");
			PropID_SpecularColor 		= Shader.PropertyToID("_SpecularColor");
			PropID_GlossModulation 		= Shader.PropertyToID("_GlossModulation");
			PropID_SpecularIntensity 	= Shader.PropertyToID("_SpecularIntensity");
			PropID_FresnelColor 		= Shader.PropertyToID("_FresnelColor");
			PropID_FresnelPower 		= Shader.PropertyToID("_FresnelPower");
			PropID_FresnelIntensity 	= Shader.PropertyToID("_FresnelIntensity");
			PropID_Tint 				= Shader.PropertyToID("_Tint");
			PropID_EmissionColor 		= Shader.PropertyToID("_EmissionColor");
			PropID_EmissionIntensity 	= Shader.PropertyToID("_EmissionIntensity");
			// The flag is set only after every ID is assigned, so a completed call always leaves a
			// full table.
			haveSetupPropIDs = true;
		}
	}
	
	/// <summary>
	/// Copies every value and b_ flag from prop. Gradient is a class, so the gradient fields are
	/// shared with prop rather than duplicated, and editing one instance's gradient keys changes
	/// the other's too.
	/// </summary>
	public void CopyFromMaterialProperies(MaterialProperties prop)
	{
		_NL                     = prop._NL;
		b_NL                    = prop.b_NL;
		_NL2                    = prop._NL2;
		b_NL2                   = prop.b_NL2;
		_NormalMapIntensity     = prop._NormalMapIntensity;
		b_NormalMapIntensity    = prop.b_NormalMapIntensity;
		_DiffuseIntensity       = prop._DiffuseIntensity;
		b_DiffuseIntensity      = prop.b_DiffuseIntensity;
		_SpecularColor          = prop._SpecularColor;
		_SpecularGradient		= prop._SpecularGradient;
		b_SpecularColor         = prop.b_SpecularColor;
		_GlossModulation        = prop._GlossModulation;
		b_GlossModulation       = prop.b_GlossModulation;
		_SpecularIntensity      = prop._SpecularIntensity;
		b_SpecularIntensity     = prop.b_SpecularIntensity;
		FRESNEL_ON				= prop.FRESNEL_ON;
		bFRESNEL_ON				= prop.bFRESNEL_ON;
		_FresnelColor           = prop._FresnelColor;
		_FresnelGradient		= prop._FresnelGradient;
		b_FresnelColor          = prop.b_FresnelColor;
		_FresnelPower           = prop._FresnelPower;
		b_FresnelPower          = prop.b_FresnelPower;
		_FresnelIntensity       = prop._FresnelIntensity;
		b_FresnelIntensity      = prop.b_FresnelIntensity;
		REFLECTION_ON			= prop.REFLECTION_ON;
		bREFLECTION_ON			= prop.bREFLECTION_ON;
		_ReflectionColor		= prop._ReflectionColor;
		_ReflectionGradient		= prop._ReflectionGradient;
		b_ReflectionColor		= prop.b_ReflectionColor;
		_ReflectionHDR			= prop._ReflectionHDR;
		b_ReflectionHDR			= prop.b_ReflectionHDR;
		_ReflectionGloss		= prop._ReflectionGloss;
		b_ReflectionGloss		= prop.b_ReflectionGloss;
		EMISSIVE_ON				= prop.EMISSIVE_ON;
		bEMISSIVE_ON			= prop.bEMISSIVE_ON;
		_EmissionColor			= prop._EmissionColor;
		_EmissionGradient		= prop._EmissionGradient;
		b_EmissionColor			= prop.b_EmissionColor;
		_EmissionIntensity		= prop._EmissionIntensity;
		b_EmissionIntensity		= prop.b_EmissionIntensity;
		TINT_ON					= prop.TINT_ON;
		bTINT_ON				= prop.bTINT_ON;
		_Tint					= prop._Tint;
		_TintGradient			= prop._TintGradient;
		b_Tint					= prop.b_Tint;
	}
	
	/// <summary>
	/// Reads values through the cached IDs and keywords through their names. A property the shader
	/// lacks reads as 0 for floats and white for colours, so b_ flags and reflection fields are
	/// left as they were.
	/// </summary>
	public void CopyFromMaterial(Material material)
	{	
		SetupPropIDs();	
	
		_NL                     = GetMaterialFloat(material, PropID_NL);
		_NL2                    = GetMaterialFloat(material, PropID_NL2);
		_NormalMapIntensity     =  GetMaterialFloat(material, PropID_NormalMapIntensity);
		_DiffuseIntensity       = GetMaterialFloat(material, PropID_DiffuseIntensity);
		_SpecularColor			= GetMaterialColor(material, PropID_SpecularColor);
		// Each gradient is rebuilt as a flat one-colour ramp, so LerpTo's gradient sample gives
		// back this colour with its alpha forced to 1.
		_SpecularGradient		= GetGradientFromColor(_SpecularColor);
		_GlossModulation        =  GetMaterialFloat(material, PropID_GlossModulation);
		_SpecularIntensity      =  GetMaterialFloat(material, PropID_SpecularIntensity);
		FRESNEL_ON				= material.IsKeywordEnabled("FRESNEL_ON");
		_FresnelColor       	=  GetMaterialColor(material, PropID_FresnelColor);
		_FresnelGradient		= GetGradientFromColor(_FresnelColor);
		_FresnelPower       	=  GetMaterialFloat(material, PropID_FresnelPower);
		_FresnelIntensity       =  GetMaterialFloat(material, PropID_FresnelIntensity);
		EMISSIVE_ON				= material.IsKeywordEnabled("EMISSIVE_ON");
		_EmissionColor			= GetMaterialColor(material, PropID_EmissionColor);
		_EmissionGradient		= GetGradientFromColor(_EmissionColor);
		_EmissionIntensity		= GetMaterialFloat(material, PropID_EmissionIntensity);
		TINT_ON					= material.IsKeywordEnabled("TINT_ON");
		_Tint					= GetMaterialColor(material, PropID_Tint);
		_TintGradient			= GetGradientFromColor(_Tint);
	}
	
	/// <summary>
	/// Writes by property name and ignores every b_ flag. Properties missing from the shader are
	/// skipped, but each keyword is always enabled or disabled to match its bool.
	/// </summary>
	public void CopyToMaterial(Material material)
	{
		SetMaterialFloat(material, "_NL", _NL);
		SetMaterialFloat(material, "_NL2", _NL2);
		SetMaterialFloat(material, "_NormalMapIntensity", _NormalMapIntensity);
		SetMaterialFloat(material, "_DiffuseIntensity", _DiffuseIntensity);
		SetMaterialColor(material, "_SpecularColor", _SpecularColor);
		SetMaterialFloat(material, "_GlossModulation", _GlossModulation);
		SetMaterialFloat(material, "_SpecularIntensity", _SpecularIntensity);	
		if (FRESNEL_ON)	material.EnableKeyword("FRESNEL_ON");
		else			material.DisableKeyword("FRESNEL_ON");
		SetMaterialColor(material, "_FresnelColor", _FresnelColor);
		SetMaterialFloat(material, "_FresnelPower", _FresnelPower);
		SetMaterialFloat(material, "_FresnelIntensity", _FresnelIntensity);
		if (REFLECTION_ON)	material.EnableKeyword("REFLECTION_ON");
		else				material.DisableKeyword("REFLECTION_ON");
		SetMaterialColor(material, "_ReflectionColor", _ReflectionColor);
		SetMaterialFloat(material, "_ReflectionHDR", _ReflectionHDR);
		SetMaterialFloat(material, "_ReflectionGloss", _ReflectionGloss);
		if (EMISSIVE_ON) material.EnableKeyword("EMISSIVE_ON");
		else material.DisableKeyword("EMISSIVE_ON");
		SetMaterialColor(material, "_EmissionColor", _EmissionColor);
		SetMaterialFloat(material, "_EmissionIntensity", _EmissionIntensity);	
		if (TINT_ON) material.EnableKeyword("TINT_ON");
		else material.DisableKeyword("TINT_ON");
		SetMaterialColor(material, "_Tint", _Tint);
	}
	
	/// <summary>
	/// Writes through cached IDs and sets only the entries whose b_ flag is true, so the renderer
	/// keeps the material's own value for the rest.
	/// </summary>
	public void CopyToMaterialPropertyBlock( MaterialPropertyBlock materialPropertyBlock )
	{
		SetMaterialFloatIfEnabled(b_NL, materialPropertyBlock, PropID_NL, _NL);
		SetMaterialFloatIfEnabled(b_NL2, materialPropertyBlock, PropID_NL2, _NL2);
		SetMaterialFloatIfEnabled(b_NormalMapIntensity, materialPropertyBlock, PropID_NormalMapIntensity, _NormalMapIntensity);
		SetMaterialFloatIfEnabled(b_DiffuseIntensity, materialPropertyBlock, PropID_DiffuseIntensity, _DiffuseIntensity);
		SetMaterialColorIfEnabled(b_SpecularColor, materialPropertyBlock, PropID_SpecularColor, _SpecularColor);	
		SetMaterialFloatIfEnabled(b_GlossModulation, materialPropertyBlock, PropID_GlossModulation, _GlossModulation);
		SetMaterialFloatIfEnabled(b_SpecularIntensity, materialPropertyBlock, PropID_SpecularIntensity, _SpecularIntensity);
		SetMaterialColorIfEnabled(b_FresnelColor, materialPropertyBlock, PropID_FresnelColor, _FresnelColor);
		SetMaterialFloatIfEnabled(b_FresnelPower, materialPropertyBlock, PropID_FresnelPower, _FresnelPower);
		SetMaterialFloatIfEnabled(b_FresnelIntensity, materialPropertyBlock, PropID_FresnelIntensity, _FresnelIntensity);
		// With emission off, emission intensity is written as 0 whatever b_EmissionIntensity
		// holds. For example, EMISSIVE_ON false and _EmissionIntensity 3 still puts 0 in the
		// block.
		if (EMISSIVE_ON)
		{
			SetMaterialColorIfEnabled(b_EmissionColor, materialPropertyBlock, PropID_EmissionColor, _EmissionColor);	
			SetMaterialFloatIfEnabled(b_EmissionIntensity, materialPropertyBlock, PropID_EmissionIntensity, _EmissionIntensity);
		}
		else
			SetMaterialFloatIfEnabled(true, materialPropertyBlock, PropID_EmissionIntensity, 0);
		
		SetMaterialColorIfEnabled(b_Tint, materialPropertyBlock, PropID_Tint, _Tint);
	}
	
	/// <summary>
	/// Blends from this instance toward destination by amount into result, and takes result's b_
	/// flags from destination. A field whose destination flag is false keeps this instance's value.
	/// The time argument only selects where destination's colour gradients are sampled.
	/// </summary>
	public void LerpTo(ref MaterialProperties result, MaterialProperties destination, float amount, float time)
	{	

		result._NL						= LerpIfEnabled(_NL, destination._NL, amount, destination.b_NL, "_NL");
		result._NL2						= LerpIfEnabled(_NL2, destination._NL2, amount, destination.b_NL2, "_NL2");		
		result._NormalMapIntensity		= LerpIfEnabled(_NormalMapIntensity, destination._NormalMapIntensity, amount, destination.b_NormalMapIntensity, "_NormalMapIntensity");
		result._DiffuseIntensity		= LerpIfEnabled(_DiffuseIntensity, destination._DiffuseIntensity, amount, destination.b_DiffuseIntensity, "_DiffuseIntensity");
		result._SpecularIntensity		= LerpIfEnabled(_SpecularIntensity, destination._SpecularIntensity, amount, destination.b_SpecularIntensity, "_SpecularIntensity");
		result._GlossModulation			= LerpIfEnabled(_GlossModulation, destination._GlossModulation, amount, destination.b_GlossModulation, "_GlossModulation");
		
		// The sampled colour is stored into destination itself before blending, so destination's
		// colour fields change as a side effect of each call.
		destination._SpecularColor 		= destination._SpecularGradient.Evaluate(time);
		result._SpecularColor			= LerpIfEnabled(_SpecularColor, destination._SpecularColor, amount, destination.b_SpecularColor, "_SpecularColor");

		// Bool fields do not blend: any amount above 0 takes destination's value.
		result.FRESNEL_ON				= LerpIfEnabled(FRESNEL_ON, destination.FRESNEL_ON, amount, destination.bFRESNEL_ON, "FRESNEL_ON");
		// Fresnel intensity uses amount squared, so it trails the other fields. For example,
		// amount 0.5 blends it only a quarter of the way.
		result._FresnelIntensity		= LerpIfEnabled(_FresnelIntensity, destination._FresnelIntensity, amount * amount, destination.b_FresnelIntensity, "_FresnelIntensity");
		result._FresnelPower			= LerpIfEnabled(_FresnelPower, destination._FresnelPower, amount, destination.b_FresnelPower, "_FresnelPower");
		destination._FresnelColor		= destination._FresnelGradient.Evaluate(time);								
		result._FresnelColor			= LerpIfEnabled(_FresnelColor, destination._FresnelColor, amount, destination.b_FresnelColor, "_FresnelColor");

		result.REFLECTION_ON			= LerpIfEnabled(REFLECTION_ON, destination.REFLECTION_ON, amount, destination.bREFLECTION_ON, "REFLECTION_ON");
		result._ReflectionHDR			= LerpIfEnabled(_ReflectionHDR, destination._ReflectionHDR, amount, destination.b_ReflectionHDR, "_ReflectionHDR");
		result._ReflectionGloss			= LerpIfEnabled(_ReflectionGloss, destination._ReflectionGloss, amount, destination.b_ReflectionGloss, "_ReflectionGloss");		
		destination._ReflectionColor 	= destination._ReflectionGradient.Evaluate(time);
		result._ReflectionColor			= LerpIfEnabled(_ReflectionColor, destination._ReflectionColor, amount, destination.b_ReflectionColor, "_ReflectionColor");
		
		result.EMISSIVE_ON				= LerpIfEnabled(EMISSIVE_ON, destination.EMISSIVE_ON, amount, destination.bEMISSIVE_ON, "EMISSIVE_ON");
		result._EmissionIntensity		= LerpIfEnabled(_EmissionIntensity, destination._EmissionIntensity, amount, destination.b_EmissionIntensity, "_EmissionIntensity");	
		destination._EmissionColor		= destination._EmissionGradient.Evaluate(time);
		result._EmissionColor			= LerpIfEnabled(_EmissionColor, destination._EmissionColor, amount, destination.b_EmissionColor, "_EmissionColor");		

		result.TINT_ON					= LerpIfEnabled(TINT_ON, destination.TINT_ON, amount, destination.bTINT_ON, "TINT_ON");
		destination._Tint				= destination._TintGradient.Evaluate(time);
		result._Tint					= LerpIfEnabled(_Tint, destination._Tint, amount, destination.b_Tint, "_Tint");	
		// Copying the flags makes result override the same properties destination does when it is
		// later pushed to a property block.
		result.b_NL						= destination.b_NL;
		result.b_NL2					= destination.b_NL2;
		result.b_DiffuseIntensity		= destination.b_DiffuseIntensity;
		result.b_NormalMapIntensity		= destination.b_NormalMapIntensity;
		result.b_SpecularColor			= destination.b_SpecularColor;
		result.b_GlossModulation		= destination.b_GlossModulation;
		result.b_SpecularIntensity		= destination.b_SpecularIntensity;
		result.bFRESNEL_ON				= destination.bFRESNEL_ON;		
		result.b_FresnelIntensity		= destination.b_FresnelIntensity;
		result.b_FresnelPower			= destination.b_FresnelPower;
		result.b_FresnelColor			= destination.b_FresnelColor;
		result.bEMISSIVE_ON				= destination.bEMISSIVE_ON;		
		result.b_EmissionColor			= destination.b_EmissionColor;
		result.b_EmissionIntensity		= destination.b_EmissionIntensity;
		result.bTINT_ON					= destination.bTINT_ON;		
		result.b_Tint					= destination.b_Tint;
		result.b_DiffuseIntensity		= destination.b_DiffuseIntensity;		
	}
	
	/// <summary>
	/// Each value sits next to its b_ flag. All flags start false, so a new instance overrides
	/// nothing until flags are turned on.
	/// </summary>
	public float _NL					= 0f;
	public bool  b_NL					= false;
	public float _NL2					= 0f;
	public bool  b_NL2					= false;
	public float _NormalMapIntensity	= 0f;
	public bool  b_NormalMapIntensity	= false;
	public float _DiffuseIntensity		= 0f;
	public bool  b_DiffuseIntensity		= false;
	public Color _SpecularColor			= Color.white;
	public Gradient _SpecularGradient	= new Gradient();
	public bool  b_SpecularColor		= false;
	public float _GlossModulation		= 0f;
	public bool  b_GlossModulation		= false;
	public float _SpecularIntensity		= 0f;
	public bool  b_SpecularIntensity	= false;	
	/// <summary>
	/// Upper-case bools mirror shader keywords of the same name, and the b-prefixed bool beside
	/// each one gates blending of that keyword in LerpTo.
	/// </summary>
	public bool  FRESNEL_ON				= false;
	public bool  bFRESNEL_ON			= false;
	public Color _FresnelColor			= Color.white;
	public Gradient _FresnelGradient	= new Gradient();
	public bool  b_FresnelColor			= false;
	public float _FresnelPower			= 0f;
	public bool  b_FresnelPower			= false;
	public float _FresnelIntensity		= 0f;
	public bool  b_FresnelIntensity		= false;		
	public bool  REFLECTION_ON			= false;
	public bool  bREFLECTION_ON			= false;
	public Color _ReflectionColor		= Color.white;
	public Gradient _ReflectionGradient	= new Gradient();
	public bool  b_ReflectionColor		= false;
	public float _ReflectionHDR			= 0f;
	public bool  b_ReflectionHDR		= false;
	public float _ReflectionGloss		= 0f;
	public bool  b_ReflectionGloss		= false;
	public bool  EMISSIVE_ON			= false;
	public bool  bEMISSIVE_ON			= false;
	public Color _EmissionColor			= Color.white;
	public Gradient _EmissionGradient	= new Gradient();
	public bool  b_EmissionColor		= false;
	public float _EmissionIntensity		= 0f;
	public bool  b_EmissionIntensity	= false;		
	public bool  TINT_ON				= false;
	public bool  bTINT_ON				= false;
	public Color _Tint					= Color.white;
	public Gradient _TintGradient		= new Gradient();
	public bool  b_Tint		= false;	


	
	/// <summary>
	/// Shader Property IDs
	/// </summary>
	private static bool haveSetupPropIDs = false;
	/// <summary>
	/// These stay 0 until SetupPropIDs runs.
	/// </summary>
	private static int PropID_NL;
	private static int PropID_NL2;
	private static int PropID_NormalMapIntensity;
	private static int PropID_DiffuseIntensity;
	private static int PropID_SpecularColor;
	private static int PropID_GlossModulation;
	private static int PropID_SpecularIntensity;
	private static int PropID_FresnelColor;
	private static int PropID_FresnelPower;
	private static int PropID_FresnelIntensity;
	private static int PropID_Tint;
	private static int PropID_EmissionColor;
	private static int PropID_EmissionIntensity;
			
	
	/// <summary>
	/// Returns 0 when the material's shader has no such property.
	/// </summary>
	private float GetMaterialFloat(Material material, int name)
	{
		if (material.HasProperty(name))
		{
			return material.GetFloat(name);
		}
		return 0f;
	}
	
	/// <summary>
	/// Falls back to white when the shader has no such colour.
	/// </summary>
	private Color GetMaterialColor(Material material, int name)
	{
		if (material.HasProperty(name))
		{
			return material.GetColor(name);
		}
		return Color.white;
	}
	
	/// <summary>
	/// Builds two colour keys at times 0 and 1 with the same colour and alpha keys of 1, so any
	/// sample returns materialColor with alpha 1.
	/// </summary>
	private Gradient GetGradientFromColor(Color materialColor)
	{
		Gradient gradient = new Gradient();
		
		GradientColorKey[] colorKey = new GradientColorKey[2];
		GradientAlphaKey[] alphaKey = new GradientAlphaKey[2];
		colorKey[0] = new GradientColorKey(materialColor, 0.0f);
		colorKey[1] = new GradientColorKey(materialColor, 1.0f);
		alphaKey[0] = new GradientAlphaKey(1.0f, 0.0f);
		alphaKey[1] = new GradientAlphaKey(1.0f, 1.0f);	
		gradient.SetKeys(colorKey, alphaKey);
		return gradient;
	}
	
	/// <summary>
	/// A shader without the property yields a fresh Gradient instead of one built from a colour.
	/// </summary>
	private Gradient GetMaterialColorAsGradient(Material material, string name)
	{
		if (material.HasProperty(name))
		{
			Color materialColor = material.GetColor(name);
			return GetGradientFromColor(materialColor);
		}
		
		return new Gradient();
	}
	
	/// <summary>
	/// The HasProperty check skips names the shader does not declare.
	/// </summary>
	private void SetMaterialFloat(Material material, string name, float value)
	{
		if (material.HasProperty(name))
		{
			material.SetFloat(name, value);
		}
	}
	
	private void SetMaterialColor(Material material, string name, Color value)
	{
		if (material.HasProperty(name))
		{
			material.SetColor(name, value);
		}
	}

	/// <summary>
	/// Skips the write when disabled, so the block keeps whatever it already held for that ID.
	/// </summary>
	private void SetMaterialFloatIfEnabled( bool enabled, MaterialPropertyBlock materialPropertyBlock, int name, float value )
	{
		if (enabled)
			materialPropertyBlock.SetFloat(name, value);
	}

	private void SetMaterialColorIfEnabled( bool enabled, MaterialPropertyBlock materialPropertyBlock, int name, Color value )
	{
		if (enabled)
			materialPropertyBlock.SetColor(name, value);
	}
	
	
	/// <summary>
	/// Snaps rather than blends: amount 0 keeps from, and any positive amount returns to.
	/// </summary>
	private bool LerpIfEnabled(bool from, bool to, float amount, bool enabled, string tag = null)
	{
		if (enabled)
			return (amount > 0f) ? to : from;
		
		return from;
	}
	
	/// <summary>
	/// Mathf.Lerp clamps amount to 0..1, so amount 1.5 gives exactly to.
	/// </summary>
	private float LerpIfEnabled(float from, float to, float amount, bool enabled, string tag = null)
	{
		if (enabled)
			return Mathf.Lerp(from, to, amount);
		
		return from;
	}
	
	/// <summary>
	/// Unlike the float version this is unclamped and acts on all four channels. For example,
	/// amount 1.5 from black to a grey of 0.4 gives 0.6.
	/// </summary>
	private Color LerpIfEnabled(Color from, Color to, float amount, bool enabled, string tag = null)
	{
		if (enabled)
			return from + (to - from) * amount;
		
		return from;
	}
}
