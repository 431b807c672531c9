using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A struct: every copy has its own atlasTexture, rects and size fields. Copies made after Init
/// share the same list and dictionary objects, so call methods on one stored instance.
/// </summary>
public struct DynamicAtlasManager
{
    int atlasSize;
    string atlasTextureName;

	/// <summary>
	/// Source textures kept when saveOriginals is set, keyed by texture name. Init and Sleep keep
	/// them and only Clear drops them, so images already showing atlas sprites can be re-harvested.
	/// </summary>
	Dictionary<string, Texture2D> originalTextures;
	// A list and a map that act together to track the images the atlas is responsible for and their associated texture names
    List<Texture2D> spriteTextures;

    /// <summary>
    /// Maps a texture name to its position in spriteTextures, which after CreateAtlas is also its
    /// index into spriteRects.
    /// </summary>
    Dictionary<string, int> spriteTextureIndices;

    // The atlas Texture2D that will be packed on CreateAtlas
    Texture2D atlasTexture;
    // A reference the rects of UVs from the atlas to pass to the shader. They are addressed via the same index as there originals
    Rect[] spriteRects;


    public void Init(string name, int maxSize)
	{
        // An atlas from an earlier Init is destroyed, since nothing references it after this.
        if (atlasTexture != null)
        {
            GameObject.Destroy(atlasTexture);
            atlasTexture = null;
        }

        this.atlasTextureName = name;
        this.atlasSize = maxSize;
        spriteTextures = new List<Texture2D>();
        spriteTextureIndices = new Dictionary<string, int>();
    }

    public void Sleep()
	{
        spriteTextures = null;
        spriteRects = null;
        spriteTextureIndices = null;
    }

	public void Clear()
    {
        Sleep();

        originalTextures = null;

		atlasSize = 0;
		atlasTextureName = "Uninitialized";

		GameObject.Destroy(atlasTexture);
        atlasTexture = null;
    }

    public void CreateAtlas()
    {
        const int paddingSize = 2;

        atlasTexture = new Texture2D(32,32);
        // The 32x32 start size is replaced, and PackTextures grows the texture up to atlasSize.
        // Rects come back in UV space in spriteTextures order. The last argument leaves the atlas
        // unreadable from script. This must run after all textures are added and before any sprite
        // lookup.
        spriteRects = atlasTexture.PackTextures(spriteTextures.ToArray(), paddingSize, atlasSize, true);
        atlasTexture.name = this.atlasTextureName;
    }

	// A little less generic than the name implies, this takes in a single image component and looks up it's texture in the atlas to replace it.
    public void ReplaceImageSpriteWithAtlasLookup(Image img, Texture2D atlasTexture, Rect[] spriteRects, Dictionary<string, int> spriteTextureIndices)
	{
		string spriteTextureName;

        // An image already showing an atlas sprite has no texture of its own to look up, so its
        // sprite name carries the original texture name instead.
        if( img.sprite.texture.name == atlasTextureName )
        {
            spriteTextureName = img.sprite.name;
        }
        else
        {
	        spriteTextureName = img.sprite.texture.name;
        }

        if (spriteTextureIndices.ContainsKey(spriteTextureName))
        {
            int indexOfSprite = spriteTextureIndices[spriteTextureName];

	        // The new sprite takes the old name, which harvesting set to the texture name, so
	        // later harvests still find the key.
	        string originalName = img.sprite.name;

            img.sprite = GetSpriteFromIndex(indexOfSprite);
            img.sprite.name = originalName;
        }
    }

    public Sprite GetSpriteFromTextureName(string name)
    {
        if ( spriteTextureIndices.ContainsKey(name) )
        {
            return GetSpriteFromIndex( spriteTextureIndices[name] );
        }
        else
        {
            return null;
        }
    }

    public Sprite GetSpriteFromIndex(int index)
	{
        // Rects are normalized and are scaled to pixels here. On a 1024x1024 atlas, x 0.5 and
        // width 0.25 become x 512 and width 256. This throws before CreateAtlas or for an index
        // out of range.
        Rect uvRect = spriteRects[index];
        uvRect.x*= atlasTexture.width;
        uvRect.y*= atlasTexture.height;
        uvRect.width*= atlasTexture.width;
        uvRect.height*= atlasTexture.height;

		Sprite sprite = Sprite.Create(atlasTexture, uvRect, Vector2.zero);

		return sprite;
	}

	public void AddTexture(Texture2D tex, string originalTextureName = null)
	{
		// Taken before the add, so the id equals the texture's position in spriteTextures.
		int id = spriteTextures.Count;

        if (originalTextureName == null)
        {
            originalTextureName = tex.name;
        }

        // The first texture under a name wins, and later ones with that name are ignored.
        if (spriteTextureIndices.ContainsKey(originalTextureName) == false)
        {
            spriteTextures.Add(tex);
            spriteTextureIndices.Add(originalTextureName, id);
        }
	}

    public void HarvestImagesFromGameObject(GameObject go, bool saveOriginals = false)
    {
        Image[] imageComponents = go.GetComponentsInChildren<Image>(true);
        HarvestImages(imageComponents, saveOriginals);
    }

    // takes a collection of images and harvests their underlying textures for the atlas.
    public void HarvestImages(Image[] imageComponents, bool saveOriginals = false)
    {
        if (saveOriginals && originalTextures == null)
        {
            originalTextures = new Dictionary<string, Texture2D>();
        }

        int numImages = imageComponents.Length;
        for (int i = 0; i < numImages; i++)
        {
            if (imageComponents[i].sprite == null)
            {
                continue;
            }

            // Only Simple images are atlased.
            if( imageComponents[i].type != Image.Type.Simple )
            {
                continue;
            }

			int id = spriteTextures.Count;

			string spriteTextureName;

            // An atlas sprite gets its saved original re-added. Without a saved original, the
            // sprite is cleared because its source cannot be recovered.
            if( imageComponents[i].sprite.texture.name == atlasTextureName )
            {
                spriteTextureName = imageComponents[i].sprite.name;

                if( originalTextures != null && originalTextures.ContainsKey(  spriteTextureName ) )
                {
                    if( spriteTextureIndices.ContainsKey(  spriteTextureName ) == false )
                    {
                        spriteTextures.Add( originalTextures[spriteTextureName] );
                        spriteTextureIndices.Add( spriteTextureName, id );
                    }
                    continue;
                }
                else
                {
                    imageComponents[i].sprite = null;
                    continue;
                }
            }

            spriteTextureName = imageComponents[i].sprite.texture.name;

            string originalName = imageComponents[i].sprite.name;
            // Renames the sprite itself, so the texture name travels with it into the atlas.
            imageComponents[i].sprite.name = spriteTextureName;
            // Texture might have been packed with another texture. We don't support this.
            if (spriteTextureIndices.ContainsKey(spriteTextureName) == false &&
                imageComponents[i].sprite.packed == false)
            {
                AddTexture(imageComponents[i].sprite.texture, spriteTextureName);

                // Keeping the source lets a later harvest rebuild the atlas after this image shows
                // an atlas sprite.
                if (saveOriginals)
                {
                    if (originalTextures.ContainsKey(spriteTextureName) == false)
                    {
                        originalTextures.Add(spriteTextureName, imageComponents[i].sprite.texture);
                    }
                }
            }
        }
    }

    public void ReplaceImageSpritesFoundDuringHarvest()
	{
    }

    public void ReplaceImageSpritesInGameObject(GameObject go)
    {
        Image[] imageComponents = go.GetComponentsInChildren<Image>(true);
        ReplaceImageSprites(imageComponents);
    }

    // iterate over collected images that map to textures (probably harvested from gameobject) and replace their sprites with sprites from the atlas.
    public void ReplaceImageSprites( Image[] imageComponents )
    {
        // iterate over collected sprites and replace their Image Component sprites with sprites from the atlas.
        foreach( var image in imageComponents)
        {
            if( image.sprite != null && image.type == Image.Type.Simple )
            {
                ReplaceImageSpriteWithAtlasLookup(image, atlasTexture, spriteRects, spriteTextureIndices);
            }
        }
    }

    public void LogAllLists()
    {
        string str = "spriteTextures:\n";
        foreach( var text in spriteTextures )
        {
          str += text.name+"\n";
        }

        str = "spriteTextureIndices:\n";
        foreach( var index in spriteTextureIndices )
        {
          str += index.Key+" in slot: "+index.Value.ToString()+"\n";
        }

        str = "_originalTextures:\n";
        foreach( var index in originalTextures )
        {
          str += index.Key+" -> "+index.Value.name+"\n";
        }
    }

}
