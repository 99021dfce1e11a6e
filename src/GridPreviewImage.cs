using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Sprites;
using UnityEngine.UI;

/// <summary>
/// Draws a preview of a game map as one circle for every filled cell.
/// </summary>
public class GridPreviewImage : MaskableGraphic, ISerializationCallbackReceiver, ILayoutElement, ICanvasRaycastFilter
{
	/// <summary>
	/// Base sprite; overrideSprite falls back to it when no override is set.
	/// </summary>
	[SerializeField]
	private Sprite m_Sprite;

	[NonSerialized]
	private Sprite m_OverrideSprite;

	public bool inGamePreview = false;

	public Sprite sprite
	{
		get { return m_Sprite; }
		set
		{
			// SetClass returns true only on a real change, so the graphic is marked dirty only
			// then.
			if (SetPropertyUtility.SetClass(ref m_Sprite, value))
				SetAllDirty();
		}
	}


	/// <summary>
	/// Override sprite if set.
	/// </summary>
	public Sprite overrideSprite
	{
		get { return m_OverrideSprite == null ? sprite : m_OverrideSprite; }
		set { if (SetPropertyUtility.SetClass(ref m_OverrideSprite, value)) SetAllDirty(); }
	}

	/// <summary>
	/// Without a sprite, the material's texture is used, then Unity's white texture.
	/// </summary>
	public override Texture mainTexture
	{
		get
		{
			if (overrideSprite == null)
			{
				if (material != null && material.mainTexture != null)
					return material.mainTexture;
				return s_WhiteTexture;
			}
			return overrideSprite.texture;
		}
	}

	void Awake()
	{
	}

	/// <summary>
	/// Builds the mesh: a circle for every filled cell of the map.
	/// </summary>
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		var r = GetPixelAdjustedRect();
		var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);

		// With no map, the base graphic draws its plain quad.
		if(gameMap == null) {
			base.OnPopulateMesh(vh);
		} else {
			Color32 color32 = color;
			vh.Clear();

			// For example, a 100-wide rect over a 10-column map gives cells 10 wide, and column 3
			// is centred at r.x + 35.
			float wscale = r.width / gameMap.width, hscale = r.height / gameMap.height;
			for(int row = 0; row < gameMap.height; ++row) {
				for(int column = 0; column < gameMap.width; ++column) {
					int cval = gameMap.getMapData(column, gameMap.height - 1 - row);

					// create triangle fan - it makes circle
					if(cval >= 0) {
						int baseIndex = vh.currentVertCount;
						// Outside the in-game preview, every circle takes the graphic's own color.
						if(inGamePreview) {
							if(gameMap.isColored) {
								// The cell value is used as an index into the palette.
								color32 = gameMap.palette[cval];
							} else {
								color32 = GameGrid.BASE_CHIP_COLOR;
							}
						}

						// 20 segments of 18 degrees each make one full turn.
						int nPoints = 20;
						float deltaAngle = 360f / nPoints;
						Quaternion quaternion = Quaternion.Euler(0f, 0f, deltaAngle);

						Vector3 center = new Vector3 ((v.x + wscale * (column + 0) + (v.x + wscale * (column + 1))) / 2, (v.y + hscale * (row + 0) + (v.y + hscale * (row + 1))) / 2);
						vh.AddVert (center, color32, new Vector2(0.5f, 0.5f));

						// The first rim point is offset by a third and a half of the cell on both
						// axes. For a 35-unit cell that is 10,10, a radius of about 14 inside a
						// half-cell of 17.5.
						Vector3 p1 = new Vector3(center.x + wscale / 3.5f, center.y + hscale / 3.5f);
						Vector2 uv0 = new Vector2(0, 0);
						vh.AddVert(p1, color32, uv0);

						Vector3 previous = p1;

						vh.AddTriangle(baseIndex, baseIndex + 3, baseIndex + 4);

						// This adds 20 more rim points, 22 vertices per cell in all. The last
						// point lands back on p1 and closes the fan.
						for (int i = 2; i <= nPoints + 1; ++i) {
							previous = quaternion * (previous - center) + center;

							vh.AddVert(previous, color32, uv0);
							vh.AddTriangle(baseIndex, baseIndex + i - 1, baseIndex + i);
						}
					}
				}
			}
		}
	}

	GameMap gameMap;
	GameGrid grid = null;

	/// <summary>
	/// SetAllDirty rebuilds the mesh so the new map appears.
	/// </summary>
	public void setMap(GameMap aMap, GameGrid grid) {
		this.gameMap = aMap;

		this.grid = grid;

		SetAllDirty ();
	}

	public float maxSize = 1f / 8;
	public float extraFramePixels = 4;

	public void OnAfterDeserialize()
	{
	}

	public void OnBeforeSerialize()
	{
	}

	public void CalculateLayoutInputHorizontal()
	{
	}

	public void CalculateLayoutInputVertical()
	{
	}

	/// <summary>
	/// Flexible height of the layout element.
	/// </summary>
	public float flexibleHeight { get { return (-1.0f); } }

	/// <summary>
	/// Flexible width of the layout element.
	/// </summary>
	public float flexibleWidth { get { return (-1.0f); } }

	/// <summary>
	/// Layout priority of this layout element.
	/// </summary>
	public int layoutPriority { get { return 0; } }

	/// <summary>
	/// Minimum height of the layout element.
	/// </summary>
	public float minHeight { get { return (10f); } }

	/// <summary>
	/// Minimum width of the layout element.
	/// </summary>
	public float minWidth { get { return (10f); } }

	/// <summary>
	/// Preferred height of the layout element.
	/// </summary>
	public float preferredHeight { get { return (100f); } }

	/// <summary>
	/// Preferred width of the layout element.
	/// </summary>
	public float preferredWidth { get { return (100f); } }

	/// <summary>
	/// Perform raycast filtering to see if a point passed is within the the specific region.
	/// </summary>
	/// <param name="sp">The location to test.</param>
	/// <param name="eventCamera">The camera that is being used for the testing.</param>
	/// <returns>Result of the raycast.</returns>
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		// The whole rect always accepts raycasts.
		return true;
	}
}

internal static class SetPropertyUtility
{
	public static bool SetColor(ref Color currentValue, Color newValue)
	{
		// Every channel is compared exactly, with no tolerance.
		if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
			return false;

		currentValue = newValue;
		return true;
	}

	public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
	{
		if (currentValue.Equals(newValue))
			return false;

		currentValue = newValue;
		return true;
	}

	public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
	{
		if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
			return false;

		currentValue = newValue;
		return true;
	}
}
