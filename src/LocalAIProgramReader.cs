/*
 * Turns an agent's AI program into command objects. Initialize fills two static tables on first
 * use. AllPrograms maps program IDs to modules of label and value pairs, and CommandList holds
 * AICommandsAttribute metadata found by scanning the loaded assemblies. GetAICommands looks up the
 * agent's program and module and hands each pair to AIProgramReader.GetCommandsByID.
 * GetColorForCommand picks a display color per command label.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BELNEZA.Simulation;
using UnityEngine;

public static class LocalAIProgramReader
{
	public class AIProgramData
	{
		public Dictionary<string, List<AIKeyVal<string, int>>> Modules = new Dictionary<string, List<AIKeyVal<string, int>>>();
	}

	public static bool ReadLocalJSON = false;

	public static Dictionary<string, AIProgramData> AllPrograms = new Dictionary<string, AIProgramData>();

	private static Dictionary<string, AICommandsAttribute> CommandList = new Dictionary<string, AICommandsAttribute>();
    private const string SAVE_FILE_DIR_NEW = "/Resources/Gamedata/aiprograms.json";
    private static Dictionary<string, int> bdn;
    private static int TICKS_PER_MOVE = 3;

    /// <summary>
    /// Returns an empty list when the program or module is unknown. For commands whose attribute
    /// category is STAT, the stored value is read as a StatTypes value and replaced by the agent's
    /// own attribute. An entry with value 2 therefore passes the agent's attribute for (StatTypes)2
    /// instead of 2.
    /// </summary>
    public static List<AICommandBase> GetAICommands(AgentData data, string module)
	{
		Initialize();
		List<AICommandBase> list = new List<AICommandBase>();
		if (!AllPrograms.ContainsKey(data.ProgramID))
		{
			return list;
		}
		if (!AllPrograms[data.ProgramID].Modules.ContainsKey(module))
		{
			return list;
		}
		List<AIKeyVal<string, int>> moduleCommands = AllPrograms[data.ProgramID].Modules[module];
		foreach (AIKeyVal<string, int> item in moduleCommands)
		{
			int num = item.Value;
			if (CommandList.ContainsKey(item.Key) && CommandList[item.Key].Category == AICommandCategory.STAT)
			{
				num = AgentUtility.GetAgentDataAttribute((StatTypes)item.Value, data);
			}
			AIProgramReader.GetCommandsByID(item.Key, num, list);
		}
		return list;
	}

	/// <summary>
	/// Each table reloads when it is empty or when force is set, so an empty result is rebuilt on
	/// the next call.
	/// </summary>
	public static void Initialize(bool force = false)
	{
		if (AllPrograms.Count < 1 || force)
		{
			AllPrograms.Clear();
			AllPrograms = ReadLocal();
		}
		if (CommandList.Count < 1 || force)
		{
			CommandList.Clear();
			CommandList = FindCommands();
		}
	}

	public static Dictionary<string, AIProgramData> ReadLocal()
	{
        return new Dictionary<string, AIProgramData>();
	}

	/// <summary>
	/// Keeps only children that have both a k and a v token; a v that cannot convert to int makes
	/// Value throw.
	/// </summary>
	private static List<AIKeyVal<string, int>> Deserialize(JToken token)
	{
		List<AIKeyVal<string, int>> list = new List<AIKeyVal<string, int>>();
		if (token == null)
		{
			return list;
		}
		foreach (JToken item in token.Children())
		{
			if (!(item.SelectToken("k") == null) && !(item.SelectToken("v") == null))
			{
				list.Add(new AIKeyVal<string, int>(item.SelectToken("k").Value<string>(), item.SelectToken("v").Value<int>()));
			}
		}
		return list;
	}

	public static Dictionary<string, AICommandsAttribute> FindCommands()
	{
		Dictionary<string, AICommandsAttribute> dictionary = new Dictionary<string, AICommandsAttribute>();
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach (Assembly assembly in assemblies)
		{
			Type[] types = assembly.GetTypes();
			foreach (Type type in types)
			{
				Attribute customAttribute = Attribute.GetCustomAttribute(type, typeof(AICommandsAttribute));
				if (customAttribute != null)
				{
					AICommandsAttribute aICommandsAttribute = (AICommandsAttribute)customAttribute;
					// Labels must be unique across all assemblies, since Add throws on a duplicate
					// key.
					dictionary.Add(aICommandsAttribute.Label, aICommandsAttribute);
				}
			}
		}
		return dictionary;
	}

	public static Color GetColorForCommand(string s)
	{
		// Matching is exact and case-sensitive; any label not listed falls through to white.
		switch (s)
		{
		case "GOTO":
		case "GOTO_Z":
		case "GOTONZ":
		case "INT":
		case "LABL":
		case "SETAISTATE":
			return Color.magenta;
		case "INRANGE":
		case "TARG_DEAD":
		case "ISGT":
		case "ISLT":
		case "ISEQUAL":
			return Color.green;
		case "CHECK_SUB":
		case "SET_SUB":
			return Color.grey;
		case "WAIT":
		case "WAIT_PRJTL":
		case "APPLY_DAMAGE":
		case "REG_DAMAGE":
		case "CHANGEPROG":
		case "CHANGETARGPROG":
		case "SPAWN":
		case "TICK_HP":
		case "CLEAR_TARG":
		case "ATK_DELAY":
		case "SET_INTERACT":
		case "KILL":
			return Color.red;
		case "TARG":
		case "GETMOVE":
		case "ADDMOVE":
		case "UPDPATH":
		case "GETOBJ":
			return Color.cyan;
		case "SETWAIT":
		case "DEACTIVATE":
		case "GETAISTATE":
		case "GETOBJSTATE":
			return Color.yellow;
		case "EVENT":
			return Color.blue;
		default:
			return Color.white;
		}
	}
}
