using UnityEngine;

/// <summary>
/// Paints into the main texture of this object's material, which is read at each call: MoveTo
/// starts a stroke, LineTo stamps the stamp along the segment from the stroke's last point, and
/// RestoreLineTo puts the texture's original pixels back under the stamp instead. A stroke keeps the
/// stamp it began with: after the stamp has changed, a line moves the point only and goes on from
/// there with the new stamp. World points are seen from the main camera onto the plane of this
/// object's mesh, whose bounds span the whole texture. The first pixels a texture is found with are
/// kept as its original.
/// </summary>
public class Painting3D : MonoBehaviour {
	
	public Texture2D stamp;
	
	Vector3 lastTexel;
	Texture2D strokeStamp;
	
	Texture2D texture;
	Color[] originalPixels;
	
	public void MoveTo( Vector3 position ){
		lastTexel = WorldToTexel( position );
		strokeStamp = stamp;
	}
	
	public void LineTo( Vector3 position ){
		StampLine( position, false );
	}
	
	public void RestoreLineTo( Vector3 position ){
		StampLine( position, true );
	}
	
	/// <summary>
	/// Lays the image over the texture with its bottom-left corner at the texel.
	/// </summary>
	public void ImageAtTexel( Texture2D image, Vector3 texel ){
		Texture2D target = GetTexture();
		Lay( target, image, (int)texel.x, (int)texel.y, false );
		target.Apply();
	}
	
	/// <summary>
	/// Stamps are spaced a quarter of the stamp's width apart, ending on the new point, so a
	/// stroke that has not moved stamps once where it is. Without a stamp only the point moves.
	/// </summary>
	void StampLine( Vector3 position, bool restore ){
		Texture2D target = GetTexture();
		Vector3 texel = WorldToTexel( position );
		if( stamp != null && stamp == strokeStamp ){
			float spacing = Mathf.Max( 1, stamp.width / 4 );
			int steps = Mathf.Max( 1, (int)Mathf.Ceil( Vector3.Distance( lastTexel, texel ) / spacing ) );
			for( int i = 1; i <= steps; ++i ){
				Vector3 at = Vector3.Lerp( lastTexel, texel, (float)i / steps );
				Lay( target, stamp, Mathf.RoundToInt( at.x ) - stamp.width / 2, Mathf.RoundToInt( at.y ) - stamp.height / 2, restore );
			}
			target.Apply();
		}
		lastTexel = texel;
		strokeStamp = stamp;
	}
	
	/// <summary>
	/// Each pixel of the image covers the texture by its alpha: with its own colour, or with the
	/// original pixel when restoring. Pixels off the texture are left out.
	/// </summary>
	void Lay( Texture2D target, Texture2D image, int left, int bottom, bool restore ){
		for( int y = 0; y < image.height; ++y ){
			for( int x = 0; x < image.width; ++x ){
				int tx = left + x;
				int ty = bottom + y;
				if( tx < 0 || ty < 0 || tx >= target.width || ty >= target.height ){
					continue;
				}
				Color over = image.GetPixel( x, y );
				Color under = target.GetPixel( tx, ty );
				Color result;
				if( restore ){
					result = Color.Lerp( under, originalPixels[ty * target.width + tx], over.a );
				}
				else{
					result = Color.Lerp( under, over, over.a );
					result.a = over.a + under.a * ( 1 - over.a );
				}
				target.SetPixel( tx, ty, result );
			}
		}
	}
	
	/// <summary>
	/// The material's texture now; a texture not seen before has its pixels kept as the original.
	/// </summary>
	Texture2D GetTexture(){
		Texture2D current = renderer.sharedMaterial.mainTexture as Texture2D;
		if( current != texture ){
			texture = current;
			originalPixels = current.GetPixels();
		}
		return current;
	}
	
	/// <summary>
	/// The main camera's ray through the point meets the mesh's plane; the mesh's bounds there map
	/// onto the texture, 0 to width across and 0 to height up.
	/// </summary>
	Vector3 WorldToTexel( Vector3 position ){
		Camera camera = Camera.mainCamera;
		Ray ray = camera.ScreenPointToRay( camera.WorldToScreenPoint( position ) );
		float enter;
		new Plane( transform.forward, transform.position ).Raycast( ray, out enter );
		Vector3 local = transform.InverseTransformPoint( ray.GetPoint( enter ) );
		
		Bounds bounds = GetComponent<MeshFilter>().sharedMesh.bounds;
		Texture current = renderer.sharedMaterial.mainTexture;
		float u = ( local.x - bounds.min.x ) / bounds.size.x;
		float v = ( local.y - bounds.min.y ) / bounds.size.y;
		return new Vector3( u * current.width, v * current.height, 0 );
	}
}
