/*
 * Loads AI programs from a JSON game-data constant into a static cache keyed by program id, then
 * module name, then an ordered list of label/value pairs, and turns one module into command
 * objects for an agent. GetAICommands calls Initialize first, which fills AllPrograms through
 * ReadJSON and CommandList through FindCommands when either is empty or a reload is forced. Each
 * pair's label is looked up in CommandList to decide whether its value must be swapped for an
 * agent stat before GetCommandsByID builds the command. Both caches are static fields shared by
 * every caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BELNEZA;

namespace BELNEZA.Simulation
{
	public static class AIProgramReader
	{
		/// <summary>
		/// The AI programs.  Place to store all AIP info to pull from.
		/// </summary>
		public static Dictionary<string,AIProgramData> AllPrograms = new Dictionary<string,AIProgramData>();
		/// <summary>
		/// The list of all commands available.
		/// </summary>
		static Dictionary<string,AICommandsAttribute> CommandList = new Dictionary<string,AICommandsAttribute>();
		
		/// <summary>
		/// Serialize object structure for serializing AIPdata.
		/// </summary>
		public class AIProgramData
		{
			/// <summary>
			/// Each module's pairs keep the order of the JSON "commands" array, and GetAICommands
			/// emits commands in that same order.
			/// </summary>
			public Dictionary<string, List<AIKeyVal<string,int>>> Modules = new Dictionary<string, List<AIKeyVal<string, int>>>();
		}
		private static int TICKS_PER_MOVE = 3;
		private const string SAVE_FILE_DIR_NEW = "/Resources/Gamedata/aiprograms.json";
		private static Dictionary<string, int> commandIndex;
		/// <summary>
		/// Returns an empty list when the agent's ProgramID or the requested module is not loaded;
		/// otherwise one command per pair, except that UPDPATH pairs add nothing.
		/// </summary>
		public static List<AICommandBase> GetAICommands(AgentData data, string module)
		{
			Initialize();

			List<AICommandBase> result = new List<AICommandBase>();
			if (!AllPrograms.ContainsKey(data.ProgramID)) { return result; }



			if (!AllPrograms[data.ProgramID].Modules.ContainsKey(module)) { return result; }

			List<AIKeyVal<string, int>> commandData = AllPrograms[data.ProgramID].Modules[module];
			
			foreach(AIKeyVal<string, int> kv in commandData)
			{
				int parameter = kv.Value;

				// Labels missing from CommandList still reach GetCommandsByID with their raw
				// value; only the category check is skipped.
				if (CommandList.ContainsKey(kv.Key))
				{
					// For STAT commands the stored number is an index cast to StatTypes, and the
					// agent's current value for that stat becomes the parameter, so the same
					// program yields different parameters per agent.
					if (CommandList[kv.Key].Category == AICommandCategory.STAT)
					{
						// parameter needs to be intrepreted as an Enum, which will be pulled from the script (data)
						parameter = AgentUtility.GetAgentDataAttribute((StatTypes)kv.Value, data);
					}
				}

				// Unrecognised labels are not dropped here: GetCommandsByID adds an
				// AICommand_Error for them.
				GetCommandsByID(kv.Key, parameter, result);

			}


			return result;
		}

		/// <summary>
		/// Appends at most one command to the caller's list; the parameter is ignored by the
		/// commands built without one.
		/// </summary>
		public static void GetCommandsByID(string label, int parameter, List<AICommandBase> list)
		{
			switch (label)
			{
				case "GOTO": 
					list.Add(new AICommand_Goto(parameter));
					break;
				case "GOTO_Z":
					list.Add(new AICommand_GotoZ(parameter));
					break;
				case "GOTONZ":
					list.Add(new AICommand_GotoNZ(parameter));
					break;
				case "WAIT":
					{
						// Converts the value into whole moves of 33 units, rounding up when the
						// remainder is 16 or more: 70 gives remainder 4 and 2 moves, 50 gives
						// remainder 17 and 1 + 1 = 2 moves, 10 gives 0 moves. A negative value has
						// a negative remainder in C#, so it never rounds up: -40 gives -1.
						int ticks = parameter % 33;
						int moves = parameter / 33 + (ticks < 16 ? 0 : 1);
						list.Add(new AICommand_Interrupt(moves));
					}
					break;
				case "WAIT_PRJTL":
					list.Add(new AICommand_WaitProjectile());
					break;
				case "INT":
					list.Add(new AICommand_Interrupt(1));
					break;
				case "LABL":
					list.Add(new AICommand_Label());
					break;
				case "GETAISTATE":
					list.Add(new AICommand_GetAIState());
					break;
				case "SETAISTATE":
					list.Add(new AICommand_SetAIState(parameter));
					break;
				case "INRANGE":
					list.Add(new AICommand_IsInRange(parameter));
					break;
				case "ISLT":
					list.Add(new AICommand_IsLT(parameter, String.Empty));
					break;
				case "ISGT":
					list.Add(new AICommand_IsGT(parameter, String.Empty));
					break;
				case "ISEQUAL":
					list.Add(new AICommand_IsEqual(parameter, String.Empty));
					break;
				case "GETOBJSTATE":
					list.Add(new AICommand_GetObjState());
					break;
				case "CHECK_SUB":
					list.Add(new AICommand_CheckSubroutine());
					break;
				case "SET_SUB":
					// The subroutine command also receives the system's tick length in
					// milliseconds alongside the program's value.
					list.Add(new AICommand_SetSubroutine(parameter, AISystem.MILISECONDS_PER_TICK));
					break;
				case "REG_DAMAGE":
					list.Add(new AICommand_RegisterDamage());
					break;
				case "CHANGEPROG":
					list.Add(new AICommand_ChangeProg(parameter));
					break;
				case "CHANGETARGPROG":
					list.Add(new AICommand_ChangeTargProg(parameter));
					break;
				case "SETWAIT":
					list.Add(new AICommand_SetWait(parameter));
					break;
				case "TICK_HP":
					list.Add(new AICommand_TickHealth(parameter));
					break;
				case "DEACTIVATE":
					list.Add(new AICommand_Deactivate());
					break;
				case "SPAWN":
					list.Add(new AICommand_Spawn(parameter));
					break;
				case "CLEAR_TARG":
					list.Add(new AICommand_ClearTarget());
					break;
				case "ATK_DELAY":
					list.Add(new AICommand_AttackDelay());
					break;
				case "SET_INTERACT":
					list.Add(new AICommand_SetInteractable(parameter));
					break;
				case "KILL":
					list.Add(new AICommand_Kill());
					break;
				case "TARG":
					list.Add(new AICommand_Target());
					break;
				case "GETMOVE":
					list.Add(new AICommand_GetMove());
					break;
				case "ADDMOVE":
					list.Add(new AICommand_AddMove());
					break;
				// UPDPATH is accepted but produces no command, so it neither errors nor occupies a
				// slot in the list.
				case "UPDPATH":
					break;
				case "GETOBJ":
					list.Add(new AICommand_GetObjective());
					break;
				case "EVENT":
					list.Add(new AICommand_Event(parameter));
					break;
				default:
					// Any other label yields an error command, keeping a slot in the list for the
					// unknown entry.
					list.Add(new AICommand_Error());
					break;
			}
		}

		/// <summary>
		/// Reload JSON data
		/// </summary>
		public static void Initialize(bool force = false)
		{
			// DATA initializatcion
			if (AllPrograms.Count < 1 || force)
			{
				// Clear empties the old dictionary object itself, so anything still holding that
				// reference sees it empty before the new one is assigned.
				AllPrograms.Clear();
				// If ReadJSON yields nothing the count stays zero, so the next Initialize call
				// tries to read again instead of keeping an empty cache.
				AllPrograms = ReadJSON();
				if (AllPrograms.Count < 1)
				{
				}
			}

			// COMMAND INITIALIZATION
			if (CommandList.Count < 1 || force)
			{
				CommandList.Clear();
				// As with the programs, an empty result means the lookup is rebuilt on the next
				// call.
				CommandList = FindCommands();
				if (CommandList.Count < 1)
				{
				}
			}
		}

		/// <summary>
		/// Returns an empty dictionary when AISystem has no instance, the "ai_json" constant is
		/// null or empty, or there is no "programs" token. Programs lacking "id" or "modules" and
		/// modules lacking "module" or "commands" are skipped; a repeated program id or module name
		/// makes Add throw ArgumentException.
		/// </summary>
		public static Dictionary<string,AIProgramData> ReadJSON()
		{
            Dictionary<string,AIProgramData> result = new Dictionary<string, AIProgramData>();

            if (AISystem.Instance == null) { return result; }

            string json = AISystem.Instance.GameDataProvider.GetConstant("ai_json");

            if (string.IsNullOrEmpty(json)) { return result; }

            if (string.IsNullOrEmpty(json)) { return result; }

            JToken route = null;
			
			try
			{
				route = JObject.Parse(json);
			}
			catch(Newtonsoft.Json.JsonReaderException e)
			{
				// Parse errors are not swallowed: they propagate through Initialize to
				// GetAICommands.
				throw e;
			}
			
			
			if (route == null) { return result; }
            
			//	programs
			if (route.SelectToken("programs" ) != null)
			{
				JToken programsobj = route.SelectToken("programs");
				foreach( JToken t in programsobj.Children())
				{
					if (t.SelectToken("id") == null || t.SelectToken("modules") == null) { continue; }
					string programid = t.SelectToken("id").Value<string>();
					
					AIProgramData programdata = new AIProgramData();
					
					JToken moduleobj = t.SelectToken("modules");
					JEnumerable<JToken> modules = moduleobj.Children();
					foreach (JToken mt in modules)
					{
						if (mt.SelectToken("module") == null || mt.SelectToken("commands") == null) { continue; }
						string module = mt.SelectToken("module").Value<string>();

						List<AIKeyVal<string,int>> commands = Deserialize(mt.SelectToken("commands"));

						programdata.Modules.Add(module, commands);
					}
					
					result.Add(programid, programdata);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Reads an array of objects holding "k" (label) and "v" (value); entries missing either
		/// key are skipped, and a "v" that cannot convert to int throws.
		/// </summary>
		private static List<AIKeyVal<string,int>> Deserialize(JToken token)
		{
			List<AIKeyVal<string,int>> result = new List<AIKeyVal<string, int>>();
			
			if (token == null) { return result; }
			
			
			foreach(JToken t in token.Children())
			{
				if (t.SelectToken("k") == null || t.SelectToken("v") == null) { continue; }
				AIKeyVal<string,int> kvp 
				= 	new AIKeyVal<string, int>(
										t.SelectToken("k").Value<string>(),
										t.SelectToken("v").Value<int>()
									);
				
				result.Add(kvp);
			}
			
			return result;
		}
	
		// build the ID dictionary for the program, modules, AI commands
	    public static Dictionary<string, AICommandsAttribute> FindCommands()
	    {
			// Builds the label-to-attribute lookup from a fixed list of command types rather than
			// scanning assemblies, so a command type must be listed here for its category to be
			// known.
			Dictionary<string, AICommandsAttribute> result = new Dictionary<string, AICommandsAttribute>();
	      
	      List<Type> types = new List<Type>()
	      {
			  typeof(AICommand_AddMove),
			  typeof(AICommand_AttackDelay),
			  typeof(AICommand_AttackEnd),
				typeof(AICommand_AttackMove),
			  typeof(AICommand_ChangeProg),
			  typeof(AICommand_ChangeTargProg),
			  typeof(AICommand_CheckSubroutine),
			  typeof(AICommand_CheckTimer),
			  typeof(AICommand_ClearTarget),
			  typeof(AICommand_ClearTimer),
			  typeof(AICommand_CountTimer),
			  typeof(AICommand_Deactivate),
			  typeof(AICommand_Destroy),
			  typeof(AICommand_Error),
			  typeof(AICommand_Event),
			  typeof(AICommand_GetAIState),
				typeof(AICommand_GetChargeState),
				typeof(AICommand_GetMove),
			  typeof(AICommand_GetObjState),
			  typeof(AICommand_GetObjective),
			  typeof(AICommand_GetParameter),
			  typeof(AICommand_GetRegister),
			  typeof(AICommand_Goto),
			  typeof(AICommand_GotoNZ),
			  typeof(AICommand_GotoZ),
			  typeof(AICommand_HasTarget),
			  typeof(AICommand_Interrupt),
			  typeof(AICommand_IsEqual),
			  typeof(AICommand_IsGT),
			  typeof(AICommand_IsInRange),
			  typeof(AICommand_IsLT),
			  typeof(AICommand_JMP),
			  typeof(AICommand_JMPNZ),
			  typeof(AICommand_JMPZ),
			  typeof(AICommand_Kill),
			  typeof(AICommand_Label),
			  typeof(AICommand_RegisterDamage),
			  typeof(AICommand_ResetProgram),
			  typeof(AICommand_SetAIState),
              typeof(AICommand_SetCharge),
			  typeof(AICommand_SetInteractable),
			  typeof(AICommand_SetSubroutine),
			  typeof(AICommand_SetWait),
			  typeof(AICommand_Spawn),
			  typeof(AICommand_Target),
			  typeof(AICommand_TickHealth),
			  typeof(AICommand_WaitInSeconds),
			  typeof(AICommand_WaitOnOtherUnit),
			  typeof(AICommand_WaitProjectile)
	      };
	      
	      foreach(Type t in types)
	      {
	        System.Attribute attribute = System.Attribute.GetCustomAttribute(t, typeof(AICommandsAttribute));

	        // Types without an AICommandsAttribute are left out of the lookup.
	        if (attribute != null)
		{
			AICommandsAttribute command = (AICommandsAttribute)attribute;
			
			// Two types declaring the same Label make Add throw ArgumentException, which aborts
			// the whole lookup build.
			result.Add(command.Label, command);

		}
	        
	      }
	      
	      
	      return result;
	    }
	    
	    
	}
}
