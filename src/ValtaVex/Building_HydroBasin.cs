/*
 * Plant grower that, on top of its base printing, lays a pebble texture plane at the cell of each
 * plant it holds.
 */
using Verse;
using UnityEngine;
using RimWorld;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Building_HydroBasin : Building_PlantGrower
    {
        public static readonly Material pebbles = MaterialPool.MatFrom("Plants/HydroPebbles", ShaderDatabase.CutoutComplex);

        public override void Print(SectionLayer layer)
        { 
            base.Print(layer);

            foreach (var plant in this.PlantsOnMe)
            {
                // The plane sits 0.01 above the given altitude layer so that it prints over that
                // layer.
                Printer_Plane.PrintPlane(layer, plant.Position.ToVector3ShiftedWithAltitude((AltitudeLayer)9) + new Vector3(0.0f, 0.010f, 0.0f), Vector2.one, pebbles, 0.0f, false, null, null, 0.01f, 0.0f);
            }
        }
    }
}
