/*
 * Checks which grid cells the grid components mark for a 4.4 × 2.3 box centred at (33.4, 0, 45.1)
 * and turned 22° about Y, and for polygons, by collecting the cloned markers they place. The
 * expected sets are computed independently: Inside tests cell centres against the box, Overlaps
 * runs a separating-axis test between a cell and the box, and Cells turns marker positions back
 * into integer cell indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GridTests : SceneTest
{
    static readonly Vector3 center = new Vector3(33.4f, 0, 45.1f);

    static GameObject Marker()
    {
        var marker = new GameObject("marker");
        marker.tag = "Marker";
        return marker;
    }

    /// <summary>
    /// Keeps only instances whose names end in (Clone), so the tagged template itself is not
    /// counted.
    /// </summary>
    static List<Vector3> Markers() => GameObject.FindGameObjectsWithTag("Marker").Where(m => m.name.EndsWith("(Clone)")).Select(m => m.transform.position).ToList();

    static HashSet<Vector2Int> Cells(IEnumerable<Vector3> positions, float cellSize, float offset)
    {
        // offset removes the marker's position within its cell before dividing; a marker at x =
        // 30.5 with size 1 and offset 0.5 maps to cell 30.
        return new HashSet<Vector2Int>(positions.Select(p => new Vector2Int(Mathf.RoundToInt((p.x - offset) / cellSize), Mathf.RoundToInt((p.z - offset) / cellSize))));
    }

    /// <summary>The default 4.4 × 2.3 footprint turned 22° about Y, in local x and z.</summary>
    static Vector2 Local(float x, float z)
    {
        Vector3 local = Quaternion.Inverse(Quaternion.Euler(0, 22, 0)) * (new Vector3(x, 0, z) - center);
        return new Vector2(local.x, local.z);
    }

    static bool Inside(float x, float z)
    {
        Vector2 l = Local(x, z);
        // Half-extents 2.2 and 1.15 along the box's local x and z.
        return Math.Abs(l.x) <= 2.2f && Math.Abs(l.y) <= 1.15f;
    }

    /// <summary>Whether the cell and the footprint overlap, by separating axes.</summary>
    static bool Overlaps(int cx, int cz, float size)
    {
        var cell = new[] { new Vector3(cx * size, 0, cz * size), new Vector3((cx + 1) * size, 0, cz * size), new Vector3(cx * size, 0, (cz + 1) * size), new Vector3((cx + 1) * size, 0, (cz + 1) * size) };
        Quaternion r = Quaternion.Euler(0, 22, 0);
        var box = new[] { new Vector3(-2.2f, 0, -1.15f), new Vector3(2.2f, 0, -1.15f), new Vector3(2.2f, 0, 1.15f), new Vector3(-2.2f, 0, 1.15f) }.Select(c => center + r * c).ToArray();
        // For two rectangles in the XZ plane the edge normals of each, two cell axes and two box
        // axes, are the only candidate separating axes; the shapes overlap unless one axis
        // separates their projections, and touching edges count as overlapping because the
        // comparison is strict.
        foreach (Vector3 axis in new[] { Vector3.right, Vector3.forward, r * Vector3.right, r * Vector3.forward })
        {
            float cellMin = cell.Min(p => Vector3.Dot(p, axis)), cellMax = cell.Max(p => Vector3.Dot(p, axis));
            float boxMin = box.Min(p => Vector3.Dot(p, axis)), boxMax = box.Max(p => Vector3.Dot(p, axis));
            if (cellMax < boxMin || boxMax < cellMin)
            {
                return false;
            }
        }
        return true;
    }

    static HashSet<Vector2Int> Overlapping(float size)
    {
        var cells = new HashSet<Vector2Int>();
        // The turned box reaches 2.2 cos 22° + 1.15 sin 22° ≈ 2.47 along x and 2.2 sin 22° + 1.15
        // cos 22° ≈ 1.89 along z from its centre, about x 30.93–35.87 and z 43.21–46.99, so
        // scanning x 30–36 and z 43–47 covers every cell it can touch.
        for (int x = Mathf.FloorToInt(30 / size); x <= Mathf.FloorToInt(36 / size); x++)
        {
            for (int z = Mathf.FloorToInt(43 / size); z <= Mathf.FloorToInt(47 / size); z++)
            {
                if (Overlaps(x, z, size))
                {
                    cells.Add(new Vector2Int(x, z));
                }
            }
        }
        return cells;
    }

    [Fact]
    public void GridManagerMarksTheWholeBoundingRange()
    {
        Make<GridManager>().cellPrefab = Marker();
        SceneRunner.Step(1);
        var cells = Cells(Markers(), 1, 0.5f);
        Assert.Equal(24, Markers().Count);
        // All 6 × 4 = 24 cells of the axis-aligned bounds, x 30–35 and z 43–46, are expected here,
        // not only those the box covers.
        Assert.True(cells.SetEquals(from x in Enumerable.Range(30, 6) from z in Enumerable.Range(43, 4) select new Vector2Int(x, z)));
    }

    [Fact]
    public void GridManagerNewMarksTheCellsWhoseCentreIsInside()
    {
        Make<GridManagerNew>().cellPrefab = Marker();
        SceneRunner.Step(1);
        var expected = from x in Enumerable.Range(30, 6) from z in Enumerable.Range(43, 4) where Inside(x + 0.5f, z + 0.5f) select new Vector2Int(x, z);
        Assert.True(Cells(Markers(), 1, 0.5f).SetEquals(expected));
    }

    [Fact]
    public void GridManagerTwoMarksTheCellsTheFootprintOverlaps()
    {
        Make<GridManagerTwo>().cellPrefab = Marker();
        SceneRunner.Step(1);
        Assert.True(Cells(Markers(), 1, 0.5f).SetEquals(Overlapping(1)));
    }

    [Fact]
    public void GridManagerThreeMarksSmallCellsWithScaledMarkers()
    {
        Make<GridManagerThree>().cellPrefab = Marker();
        SceneRunner.Step(1);
        // With 0.2 cells the marker centres sit at odd multiples of 0.1, hence the offset 0.1.
        Assert.True(Cells(Markers(), 0.2f, 0.1f).SetEquals(Overlapping(0.2f)));
        Assert.All(GameObject.FindGameObjectsWithTag("Marker").Where(m => m.name.EndsWith("(Clone)")), m => Assert.Equal(Vector3.one * 0.2f, m.transform.localScale));
    }

    [Fact]
    public void GridManagerPloyMarksSharedCellsOncePerPolygon()
    {
        var grid = Make<GridManagerPloy>();
        grid.cellPrefab = Marker();
        grid.polygons = new List<PolygonData>
        {
            new PolygonData(new List<Vector2> { new Vector2(0.1f, 0.1f), new Vector2(1.9f, 0.1f), new Vector2(1.9f, 1.9f), new Vector2(0.1f, 1.9f) }),
            new PolygonData(new List<Vector2> { new Vector2(1.1f, 1.1f), new Vector2(2.9f, 1.1f), new Vector2(2.9f, 2.9f), new Vector2(1.1f, 2.9f) }),
        };
        SceneRunner.Step(1);
        var markers = Markers();
        // Markers at multiples of 0.25 mean half-unit cells: each square covers cells 0–3 or 2–5
        // on both axes, 16 cells apiece and 32 markers in all, and the four shared cells such as
        // (1.25, 1.25) get one marker per polygon.
        Assert.Equal(32, markers.Count);
        Assert.Equal(2, markers.Count(p => p == new Vector3(1.25f, 0, 1.25f)));
        Assert.Equal(1, markers.Count(p => p == new Vector3(0.25f, 0, 0.25f)));
        Assert.Equal(1, markers.Count(p => p == new Vector3(2.75f, 0, 2.75f)));

        SceneRunner.Reset();
        grid = Make<GridManagerPloy>();
        grid.cellPrefab = Marker();
        grid.polygons = new List<PolygonData> { new PolygonData(new List<Vector2> { new Vector2(0.1f, 0.6f), new Vector2(1.4f, 0.6f), new Vector2(1.4f, 0.7f), new Vector2(0.1f, 0.7f) }) };
        SceneRunner.Step(1);
        // A strip from z 0.6 to 0.7 holds no cell centre, yet the row centred at z 0.75 must get
        // markers at x 0.25, 0.75 and 1.25, the cells the strip crosses between x 0.1 and 1.4.
        Assert.Equal(new[] { 0.25f, 0.75f, 1.25f }, Markers().Where(p => p.z == 0.75f).Select(p => p.x).OrderBy(x => x));
    }

    [Fact]
    public void GridBoxDetectionMarksEveryOverlappedCellFromTheLowestCorner()
    {
        Make<GridBoxDetection>().gridOBJ = Marker();
        SceneRunner.Step(1);
        // Offset 0 because these markers sit at a cell's lowest corner, not its centre; cell (30,
        // 44) must be among them.
        var cells = Cells(Markers(), 1, 0);
        Assert.Contains(new Vector2Int(30, 44), cells);
        Assert.True(cells.SetEquals(Overlapping(1)));
        // The logged count must equal the number of markers found.
        Assert.Contains($"The box occupies {cells.Count} cells.", logs);
    }

    [Fact]
    public void GridBoxDetectionPlacesMarkersScaledByCellSize()
    {
        var grid = Make<GridBoxDetection>();
        grid.gridOBJ = Marker();
        grid.cellSize = 0.5f;
        SceneRunner.Step(1);
        // With cellSize 0.5 the corners fall on multiples of 0.5 and the overlap check runs on the
        // finer grid.
        Assert.True(Cells(Markers(), 0.5f, 0).SetEquals(Overlapping(0.5f)));
    }
}
