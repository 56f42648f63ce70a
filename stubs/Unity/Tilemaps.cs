// Stand-in for the Unity engine (Grid and UnityEngine.Tilemaps): cells are kept with their tile, colour,
// flags and matrix; a cell's place is cellSize times its index in the tilemap's local space.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>
    /// Keeps only a translation, unlike Unity's full 4x4 matrix, so rotation and scale cannot be
    /// held.
    /// </summary>
    public struct Matrix4x4
    {
        public Vector3 translation;
        public static Matrix4x4 Translate(Vector3 vector) => new Matrix4x4 { translation = vector };
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class GridLayout : Behaviour
    {
        internal virtual Vector3 CellSize => Vector3.one;

        /// <summary>
        /// The z index is dropped and no cell gap is added, whereas Unity's rectangular grid also
        /// scales z by the cell size.
        /// </summary>
        public Vector3 CellToLocal(Vector3Int cell) => new Vector3(cell.x * CellSize.x, cell.y * CellSize.y, 0);
        public Vector3 GetCellCenterWorld(Vector3Int cell) => transform.TransformPoint(CellToLocal(cell) + new Vector3(CellSize.x / 2, CellSize.y / 2, 0));

        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 local = transform.InverseTransformPoint(worldPosition);
            return new Vector3Int((int)System.Math.Floor(local.x / CellSize.x), (int)System.Math.Floor(local.y / CellSize.y), 0);
        }
    }

    public class Grid : GridLayout
    {
        public Vector3 cellSize = Vector3.one;
        internal override Vector3 CellSize => cellSize;
    }
}

namespace UnityEngine.Tilemaps
{
    public enum TileFlags { None = 0, LockColor = 1, LockTransform = 2 }

    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
        public Color color = Color.white;
        public TileFlags flags = TileFlags.LockColor;
    }

    public class Tilemap : GridLayout
    {
        internal class Cell
        {
            public TileBase tile;
            public Color color;
            public TileFlags flags;
            public Matrix4x4 matrix;
        }

        internal readonly Dictionary<Vector3Int, Cell> cells = new Dictionary<Vector3Int, Cell>();
        internal override Vector3 CellSize => GetComponentInParent<Grid>()?.cellSize ?? Vector3.one;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) { cells.Remove(position); return; }
            var t = tile as Tile;
            cells[position] = new Cell { tile = tile, color = t?.color ?? Color.white, flags = t?.flags ?? TileFlags.LockColor };
        }

        /// <summary>The cells that hold a tile, and the origin.</summary>
        public BoundsInt cellBounds
        {
            get
            {
                // Recomputed on each read, so it shrinks as soon as tiles are removed; Unity's
                // bounds only shrink on CompressBounds.
                var b = new BoundsInt { min = new Vector3Int(0, 0, 0), max = new Vector3Int(0, 0, 1) };
                foreach (Vector3Int p in cells.Keys)
                {
                    b.min = new Vector3Int(System.Math.Min(b.min.x, p.x), System.Math.Min(b.min.y, p.y), 0);
                    b.max = new Vector3Int(System.Math.Max(b.max.x, p.x + 1), System.Math.Max(b.max.y, p.y + 1), 1);
                }
                return b;
            }
        }

        public TileBase GetTile(Vector3Int position) => cells.TryGetValue(position, out Cell c) ? c.tile : null;
        public Sprite GetSprite(Vector3Int position) => (GetTile(position) as Tile)?.sprite;

        public void SetTileFlags(Vector3Int position, TileFlags flags)
        {
            if (cells.TryGetValue(position, out Cell c)) c.flags = flags;
        }

        /// <summary>As in Unity, a cell whose tile locks its colour keeps it.</summary>
        public void SetColor(Vector3Int position, Color color)
        {
            if (cells.TryGetValue(position, out Cell c) && (c.flags & TileFlags.LockColor) == 0) c.color = color;
        }

        public Color GetColor(Vector3Int position) => cells.TryGetValue(position, out Cell c) ? c.color : Color.white;

        public void SetTransformMatrix(Vector3Int position, Matrix4x4 transform)
        {
            if (cells.TryGetValue(position, out Cell c) && (c.flags & TileFlags.LockTransform) == 0) c.matrix = transform;
        }
    }

    public class TilemapRenderer : Renderer
    {
        public SpriteMaskInteraction maskInteraction;
    }
}
