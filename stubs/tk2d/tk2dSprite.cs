// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dTiledSprite): the
// shown sprite's name, tint, own scale and (sliced/tiled) dimensions. No atlas and no drawing: a plain
// sprite is a 1x1 unit placeholder, a sliced or tiled one is its dimensions at 50 pixels a unit; the
// renderer's mesh takes that size.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	internal const float PixelsPerUnit = 50f;

	string spriteName;
	Color _color = Color.white;
	Vector3 _scale = Vector3.one;

	/// <summary>Name last given to SetSprite, or null.</summary>
	public string CurrentSpriteName { get { return spriteName; } }

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	/// <summary>The sprite's own scale, apart from the transform's.</summary>
	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			UpdateMesh();
		}
	}

	public void SetSprite(string newSpriteName)
	{
		spriteName = newSpriteName;
	}

	/// <summary>Local bounds of the sprite mesh (own scale applied, transform not).</summary>
	public Bounds GetBounds()
	{
		Vector2 size = UnscaledSize;
		return new Bounds(Vector3.zero, new Vector3(size.x * _scale.x, size.y * _scale.y, 0f));
	}

	internal virtual Vector2 UnscaledSize { get { return Vector2.one; } }

	protected void UpdateMesh()
	{
		Renderer mesh = GetComponent<Renderer>();
		if (mesh != null)
			mesh.meshSize = GetBounds().size;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>The sliced and tiled sprites: sized in pixels.</summary>
public abstract class tk2dPixelSizedSprite : tk2dBaseSprite
{
	Vector2 _dimensions = new Vector2(50f, 50f);

	/// <summary>Size in pixels.</summary>
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set
		{
			_dimensions = value;
			UpdateMesh();
		}
	}

	internal override Vector2 UnscaledSize
	{
		get { return new Vector2(_dimensions.x / PixelsPerUnit, _dimensions.y / PixelsPerUnit); }
	}
}

public class tk2dSlicedSprite : tk2dPixelSizedSprite
{
}

public class tk2dTiledSprite : tk2dPixelSizedSprite
{
}
