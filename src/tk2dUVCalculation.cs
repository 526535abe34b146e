using UnityEngine;

// Utility methods for UV calculations
// Class functions return values in texels, e.g. 0 - width, 0 - height
// Does NOT take into account texture atlas coordinates
// i.e. If the atlas texture is 2048x2048, and it has an object with uv of 1024 - 1536 the texel values returned by these
// functions are 1024 - 1536, NOT 512 - 768
public class tk2dUVCalculation
{

    /// <summary>
    /// Returns corners 0 and 3 of the sprite's UVs scaled to texels; a 0.5 UV on a 2048 texture
    /// gives 1024.
    /// </summary>
    public static void GetTexelBounds(out Vector2 a, out Vector2 b, tk2dSprite sprite)
    {
        tk2dSpriteDefinition def = sprite.collection.spriteDefinitions[sprite.spriteId];
        int texWidth = sprite.renderer.sharedMaterial.mainTexture.width;
        int texHeight = sprite.renderer.sharedMaterial.mainTexture.height;
        a = def.uvs[0];
        b = def.uvs[3];
        a.x *= texWidth;
        a.y *= texHeight;
        b.x *= texWidth;
        b.y *= texHeight;
    }

    public static Vector2 WorldToTexel(Vector3 worldMousePosition, tk2dSprite sprite)
    {
        Vector3 localMousePosition = sprite.transform.InverseTransformPoint(worldMousePosition);
        tk2dSpriteDefinition definition = sprite.collection.spriteDefinitions[sprite.spriteId];

        // Gives the point's fraction across the sprite: 0 on the left edge of positions[0], 1 at
        // positions[1]. A sprite of zero width or height divides by zero here.
        float fracX = localMousePosition.x - (definition.positions[0].x);
        float fracXScreenspace = definition.positions[1].x - definition.positions[0].x;
        float retX = fracX / fracXScreenspace;

        float fracY = localMousePosition.y - definition.positions[0].y;
        float fracYScreenspace = definition.positions[2].y - definition.positions[0].y;
        float retY = fracY / fracYScreenspace;

        // Interpolates the same fraction along the sprite's UV span, so points outside the sprite
        // map to texels outside its region.
        float uvRight = (definition.uvs[1].x - definition.uvs[0].x);
        uvRight = definition.uvs[0].x + uvRight * retX;

        float uvForward = (definition.uvs[2].y - definition.uvs[0].y);
        uvForward = definition.uvs[0].y + uvForward * retY;

        Texture texture = sprite.renderer.sharedMaterial.mainTexture;
        return new Vector3(uvRight * texture.width, uvForward * texture.height);
    }

}
