/*
 * Holds a serialized sprite list and builds a name-keyed lookup from it, which Fixup must fill
 * before GetSprite can find anything.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HailSpriteAtlas : MonoBehaviour
{
	public List<Sprite> spriteList = new List<Sprite>();
    
    [System.NonSerialized]
    private Dictionary<string, Sprite> spriteDictionary = new Dictionary<string, Sprite>();

    /// <summary>
    /// Rebuilds the lookup, skipping null entries; for duplicate names the earliest list entry
    /// wins.
    /// </summary>
    public void Fixup()
    {
        spriteDictionary.Clear();
        for (int i = 0; i < spriteList.Count; i++)
        {
        	if(spriteList[i]==null){
        		continue;
        	}
            if (!spriteDictionary.ContainsKey(spriteList[i].name))
            {
                spriteDictionary.Add(spriteList[i].name, spriteList[i]);
            }
        }
    }

    public void GetSprite(string spriteId, out Sprite sprite) {
        spriteDictionary.TryGetValue(spriteId, out sprite);
    }
}
