namespace BELNEZA.Gameplay {

using UnityEngine;
using System.Collections.Generic;
using DebugGUIUtility;

/// <summary>
/// Marks properties to list in debug menus; at most one per property.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Property , AllowMultiple = false)]
//Attribute used to label properties we want to show in the Cheat/Debug Menus
public class GameplayDebug : System.Attribute
{
	System.Type VariableType;
	public GameplayDebug(System.Type type)
	{
		this.VariableType = type;
	}
	
	public System.Type GetVariableType()
	{
		return VariableType;
	}
	
	//Splits out a class or record item's properties and draws their names, values and types in the debug GUI
	public static void DrawGameplayDebugProperties(object item, float width = 0.25f, float height = 0.25f)
	{
		List<GameplayDebugItem> debugItems = new List<GameplayDebugItem>();
		
		// get debug properties
		var properties = item.GetType().GetProperties();
		
		foreach (var property in properties)
		{
			var attributes = property.GetCustomAttributes(true);
			
			foreach(var attribute in attributes)
			{
				// Exact type match, so subclasses of this attribute are ignored.
				if(attribute.GetType() == typeof(GameplayDebug))
				{
					var gdebug = (GameplayDebug)attribute;
					var gdebugItem = property.GetValue(item,null);
					
					debugItems.Add(new GameplayDebugItem(property.Name, gdebugItem, gdebug.GetVariableType()));
				}
			}
		}
		
		foreach(var itemToDraw in debugItems)
			itemToDraw.DrawItem(width, height);
	}
	
	class GameplayDebugItem
	{
		object Value;
		System.Type VariableType;
		string Name;
		
		public GameplayDebugItem(string name, object value, System.Type t)
		{
			Name = name;
			VariableType = t;
			Value = value;
		}
		
		public void DrawItem(float width, float height)
		{
			DebugGUI.H();
			DebugGUI.Button(Name,width,height);
			// Null values show as "null" instead of throwing.
			DebugGUI.Button(Value==null ? "null" : Value.ToString(),width,height);
			DebugGUI.Button(VariableType.ToString(),width,height);
			DebugGUI.XH();
		}
	}
}	
}
