/*
 * Holds layouts, each a list of "x:y" strings turned into integer grid points. LayoutData parses
 * and caches its own points on first request. LayoutWrapper maps each ID to those points on its
 * first lookup.
 */
using System.Collections.Generic;
using BELNEZA.Simulation;

public class LayoutWrapper : BELNEZA.Client.Gamedata.BaseGameData<LayoutData, string> {
	public LayoutWrapper() {}

	private Dictionary<string, List<IntVector2>> _allLayouts = new Dictionary<string, List<IntVector2>>();

		/// <summary>
		/// Unknown IDs get a fresh empty list, while known IDs return the cached list itself, which
		/// is shared by every caller.
		/// </summary>
		public List<IntVector2> GetLayoutByID(string id){
			if(_allLayouts.Count < 1){
				ParseLayouts();
			}
			if(_allLayouts.ContainsKey(id)){
				return _allLayouts[id];
			}
			else{
				return new List<IntVector2>();
			}
		}
		
		private void ParseLayouts(){
			_allLayouts.Clear();
			for(int i = 0; i < Items.Count; i++){
				// Dictionary.Add throws if two rows share an ID.
				_allLayouts.Add(Items[i].ID, Items[i].GetParsedLayout());
			}
		}
	}

public class LayoutData{
	[Newtonsoft.Json.JsonProperty("id")]
	public string ID;
	
	[Newtonsoft.Json.JsonProperty("lo")]
	public List<string> Layout;
	
	private List<IntVector2> _parsedLayout = new List<IntVector2>();
	
	/// <summary>
	/// Skips entries that don't split into exactly two parts or whose halves aren't integers; e.g.
	/// "3:-2" gives (3,-2), but "3:2:1" and "a:2" give nothing.
	/// </summary>
	public List<IntVector2> GetParsedLayout(){
		if(_parsedLayout.Count < 1){
			for(int i = 0; i < Layout.Count; i++){
				string[] parsedString = Layout[i].Split(':');
				
				if(parsedString.Length != 2){
					continue;
				}
				
				int x = 0;
				int y = 0;
				
				if(int.TryParse(parsedString[0], out x) && 
					int.TryParse(parsedString[1], out y)){
					_parsedLayout.Add(new IntVector2(x, y));
				}
			}
		}
		
		return _parsedLayout;
	}
}
