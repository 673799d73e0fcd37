// Stand-in for the game host (Verse.Noise): only what this program calls.
using System;
using UnityEngine;

namespace Verse.Noise
{
    public enum QualityMode { Low, Medium, High }

    public abstract partial class ModuleBase
    {
        public abstract double GetValue(double x, double y, double z);
        public float GetValue(Vector3 v) => (float)GetValue(v.x, v.y, v.z);
        public float GetValue(IntVec3 c) => (float)GetValue(c.x, 0.0, c.z);
    }

    public partial class Perlin : ModuleBase
    {
        public double frequency, lacunarity, persistence;
        public int octaves, seed;
        public QualityMode quality;
        public Perlin(double frequency, double lacunarity, double persistence, int octaves, int seed, QualityMode quality)
        {
            this.frequency = frequency; this.lacunarity = lacunarity; this.persistence = persistence; this.octaves = octaves; this.seed = seed; this.quality = quality;
        }
        public override double GetValue(double x, double y, double z)
        {
            double value = 0, amp = 1;
            x *= frequency; y *= frequency; z *= frequency;
            for (int o = 0; o < octaves; o++, x *= lacunarity, y *= lacunarity, z *= lacunarity, amp *= persistence)
                value += GradientNoise(x, y, z, seed + o) * amp;
            return value;
        }
        double Fade(double t) => quality == QualityMode.Low ? t : quality == QualityMode.Medium ? t * t * (3 - 2 * t) : t * t * t * (t * (t * 6 - 15) + 10);
        static double Corner(int ix, int iy, int iz, int seed, double dx, double dy, double dz)
        {
            int h = unchecked(ix * 1619 + iy * 31337 + iz * 6971 + seed * 1013);
            h = unchecked((h >> 13) ^ h);
            h = unchecked(h * (h * h * 60493 + 19990303) + 1376312589);
            // Gradients come from this hash rather than the game's gradient table, so values
            // differ from the game's Perlin for the same seed and coordinates.
            return ((h & 0xff) / 127.5 - 1) * dx + (((h >> 8) & 0xff) / 127.5 - 1) * dy + (((h >> 16) & 0xff) / 127.5 - 1) * dz;
        }
        double GradientNoise(double x, double y, double z, int seed)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y), z0 = (int)Math.Floor(z);
            double fx = x - x0, fy = y - y0, fz = z - z0, sx = Fade(fx), sy = Fade(fy), sz = Fade(fz);
            double Lerp(double a, double b, double t) => a + (b - a) * t;
            double Edge(int dy, int dz) => Lerp(Corner(x0, y0 + dy, z0 + dz, seed, fx, fy - dy, fz - dz), Corner(x0 + 1, y0 + dy, z0 + dz, seed, fx - 1, fy - dy, fz - dz), sx);
            return Lerp(Lerp(Edge(0, 0), Edge(1, 0), sy), Lerp(Edge(0, 1), Edge(1, 1), sy), sz);
        }
    }

    public static partial class NoiseDebugUI
    {
        /// <summary>
        /// Empty body here; the game clears its stored planet debug noises.
        /// </summary>
        public static void ClearPlanetNoises() { }
    }
}
