/*
 * Builds a sphere mesh: each of an octahedron's eight faces is cut into a triangular grid whose
 * points are normalized and scaled to the radius. Each face adds its own block of vertices, so
 * points on shared edges repeat once per face.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeshFactory
{
    public static class OctahedronSphereCreator
    {
        public static Mesh Create(int subdivisions, float radius)
        {
            // Each edge gets n = 2^subdivisions segments, with subdivisions clamped to 0..7; 3
            // gives n = 8, so each face has 45 vertices and 64 triangles.
            var n = 1 << Mathf.Clamp(subdivisions, 0, 7);
            var ring = new[] { Vector3.forward, Vector3.left, Vector3.back, Vector3.right };
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            for (var f = 0; f < 8; f++)
            {
                var a = f < 4 ? Vector3.up : Vector3.down;
                var b = ring[f % 4];
                var c = ring[(f + (f < 4 ? 1 : 3)) % 4];
                var start = vertices.Count;
                for (var i = 0; i <= n; i++)
                {
                    for (var j = 0; j <= n - i; j++)
                    {
                        vertices.Add(((a * (n - i - j) + b * i + c * j) / n).normalized * radius);
                    }
                }
                // Row i starts after rows holding n+1, n, … vertices; for n = 2, row 1 starts at
                // offset 3 and row 2 at 3 + 2 = 5.
                int Index(int i, int j) => start + i * (n + 1) - i * (i - 1) / 2 + j;
                for (var i = 0; i < n; i++)
                {
                    for (var j = 0; j < n - i; j++)
                    {
                        triangles.AddRange(new[] { Index(i, j), Index(i + 1, j), Index(i, j + 1) });
                        if (j < n - i - 1)
                        {
                            triangles.AddRange(new[] { Index(i + 1, j), Index(i + 1, j + 1), Index(i, j + 1) });
                        }
                    }
                }
            }
            return new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        }
    }
}
