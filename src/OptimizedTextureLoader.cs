/*
 * Replaces the sprites of every child Image with sprites cut from textures decoded from raw image
 * bytes stored as TextAssets in Resources. The shared static cache means each resource is decoded
 * once per session and reused by all loaders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptimizedTextureLoader : MonoBehaviour
{

    /// <summary>
    /// Shared by all instances and never cleared, so decoded textures live for the whole session.
    /// </summary>
    private static Dictionary<string, Texture2D> _imgs = new Dictionary<string, Texture2D>();

    /// <summary>
    /// sizeX and sizeY only size the texture before LoadImage, which resizes it to the decoded
    /// image.
    /// </summary>
    public static Texture2D GetCachedTexture(string ressourceName, int sizeX, int sizeY)
    {
        Texture2D texture = null;
        if (!_imgs.TryGetValue(ressourceName, out texture))
        {
            TextAsset data = Resources.Load<TextAsset>(ressourceName);
            if (data != null)
            {
                texture = new Texture2D(sizeX, sizeY, TextureFormat.RGBA32, false);
                texture.filterMode = FilterMode.Bilinear;
                texture.LoadImage(data.bytes, true);
                Resources.UnloadAsset(data);
            }
            // A missing resource is cached as null too, so later calls return null without loading
            // again.
            _imgs[ressourceName] = texture;
        }
        return texture;
    }


    void Awake()
    {
        List<Image> images = new List<Image>();
        gameObject.GetComponentsInChildren<Image>(true, images);
        foreach(Image img in images)
        {
            Sprite s = img.sprite;
            if(s != null)
            {
                Texture originalTexture = s.texture;
                if(originalTexture != null)
                {
                    // The lookup uses the sprite texture's name, so a TextAsset with that name
                    // must exist under Resources; names starting with "bg_" get a 1024x2048
                    // initial size.
                    Texture2D texture = GetCachedTexture(originalTexture.name, 1024, originalTexture.name.StartsWith("bg_") ? 2048 : 1024);
                    if(texture != null)
                    {
                        // Rescales the sprite rect to the new texture: a 512-wide original loaded
                        // as 1024 gives scaleX 2, so rect x 100 becomes 200.
                        float scaleX = (float)texture.width / originalTexture.width;
                        float scaleY = (float)texture.height / originalTexture.height;

                        float posX = s.textureRect.x * scaleX;
                        float posY = s.textureRect.y * scaleY;
                        float sizeX = s.textureRect.width * scaleX;
                        float sizeY = s.textureRect.height * scaleY;

                        // Sprite.Create takes the pivot as a fraction of the rect, so the old
                        // pixel pivot is divided by the old rect size.
                        Sprite newSprite = Sprite.Create(texture, new Rect(posX, posY, sizeX, sizeY), new Vector2(s.pivot.x / s.rect.width, s.pivot.y / s.rect.height));
                        img.sprite = newSprite;


                    }
                }
            }
        }
    }
}
