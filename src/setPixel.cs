/*
 * Runs in edit mode as well as play. On Start it copies the sprite's texture, turning every pure
 * green pixel red, and assigns a new sprite with a bottom-left pivot at 100 pixels per unit.
 * GetPixel needs the source texture to be readable.
 */
using UnityEngine;

[ExecuteInEditMode]
public class setPixel : MonoBehaviour {

	private Sprite spriteToCopy;

	Texture2D CopyTexture2D(Texture2D copiedTexture){
		
		Texture2D texture2d = 
			new Texture2D(copiedTexture.width, copiedTexture.height);
		
		texture2d.filterMode = FilterMode.Point;
		texture2d.wrapMode = TextureWrapMode.Clamp;
		
		for (int h = 0; h < texture2d.height; h++)
		{
			for (int w = 0; w < texture2d.width; w++)
			{
				// Color(0,1,0) has alpha 1, so only fully opaque pure green matches.
				if (copiedTexture.GetPixel(w,h) == new Color(0,1,0)) {
					texture2d.SetPixel(w, h, Color.red);
				} else {
					texture2d.SetPixel(w, h, copiedTexture.GetPixel(w, h));
				}
			}
		}
		
		texture2d.Apply();
		
		return texture2d;
	}

	void Start()
	{
		Texture2D t2 = CopyTexture2D(gameObject.GetComponent<SpriteRenderer>().sprite.texture);
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(t2, spriteRenderer.sprite.rect, new Vector2(0, 0), 100.0f);
	}
}
