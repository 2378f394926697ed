// Stand-in for the Unity engine: tilemaps with a cell size of 1 (written for this project, not
// Unity's code). A tilemap collider makes every cell that holds a tile solid.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
	public class TileBase : ScriptableObject { }

	public class Tile : TileBase
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Tilemap : Component
	{
		internal readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

		public int tileCount { get { return tiles.Count; } }

		public void SetTile(Vector3Int position, TileBase tile)
		{
			if (tile == null) tiles.Remove(position);
			else tiles[position] = tile;
		}

		public bool HasTile(Vector3Int position) { return tiles.ContainsKey(position); }
		public TileBase GetTile(Vector3Int position) { return tiles.TryGetValue(position, out TileBase t) ? t : null; }

		/// <summary>
		/// Cells are one world unit wide and only the tilemap's position is applied in this stub,
		/// unlike Unity, where the grid's cell size and the full transform map cells to world
		/// points.
		/// </summary>
		public Vector3 CellToWorld(Vector3Int cell) { return transform.position + new Vector3(cell.x, cell.y, cell.z); }

		public Vector3Int WorldToCell(Vector3 world)
		{
			Vector3 p = world - transform.position;
			return new Vector3Int(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y), 0);
		}
	}

	public class TilemapCollider2D : Collider2D
	{
		Tilemap Map { get { return GetComponent<Tilemap>(); } }

		internal override Rect Bounds() { return new Rect(0, 0, 0, 0); }

		bool AnyCell(Rect box, System.Func<Rect, bool> overlaps)
		{
			Tilemap map = Map;
			if (map == null) return false;
			Vector3Int min = map.WorldToCell(new Vector3(box.xMin, box.yMin, 0)), max = map.WorldToCell(new Vector3(box.xMax, box.yMax, 0));
			for (int y = min.y; y <= max.y; y++)
				for (int x = min.x; x <= max.x; x++)
				{
					Vector3Int cell = new Vector3Int(x, y, 0);
					if (!map.HasTile(cell)) continue;
					Vector3 corner = map.CellToWorld(cell);
					if (overlaps(new Rect(corner.x, corner.y, 1, 1))) return true;
				}
			return false;
		}

		internal override bool OverlapsCircle(Vector2 c, float r)
		{
			return AnyCell(new Rect(c.x - r, c.y - r, 2 * r, 2 * r), cell => Physics2D.CircleBox(c, r, cell));
		}

		internal override bool OverlapsBox(Rect box) { return AnyCell(box, cell => Physics2D.BoxBox(box, cell)); }
	}
}
