using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: PvPEmotes
// REFERENCE: pvp_emotes
// MODEL_CLASS: PvPEmotesData
// SHARED: False
// CACHE: False
// WRAPPER: PvPEmotesWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
	//###################################[USING_DIRECTIVES]#####################################
	using Newtonsoft.Json;


	//###################[WRAPPER_CLASS_DEFINITION]#################################
	public class PvPEmotesWrapper : BaseGameData<PvPEmotesData,String >  
	{
		//CONSTRUCTOR
		public PvPEmotesWrapper()
		{
		}
	}

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
