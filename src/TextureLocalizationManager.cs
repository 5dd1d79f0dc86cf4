/*
 * Awake replaces the sprite with one built from the whole localized texture for Key, with a
 * centred pivot. Without a Texture2D, the sprite stays as it was.
 */
using UnityEngine;
using SmartLocalization;

[RequireComponent(typeof(SpriteRenderer))]
public class TextureLocalizationManager : MonoBehaviour
{
    public string Key;

    void Awake()
    {
        var texture = LanguageManager.Instance.GetTexture(Key) as Texture2D;
        if (texture != null)
        {
            GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                new Vector2(0.5f, 0.5f));
        }
    }
}
