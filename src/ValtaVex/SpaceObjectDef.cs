/*
 * A world object def holding orbital data: the parent planet, periapsis and apoapsis, orbit
 * period, inclination, rotation period (default 1) and divisions (default 4).
 */
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    public class SpaceObjectDef : WorldObjectDef
    {
        public PlanetDef Parent;
        public float Periapsis;
        public float Apoapsis;
        public float OrbitPeriod;
        public float Inclination;
        public float RotationPeriod = 1f;
        public int Divisions = 4;
    }
}
