/*
 * Water valve that uses the same two valve graphics and, when spawned, destroys a waterPipe thing
 * found on its own cell.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Building_ValveWater : Building_Valve
    {
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // Only the first match is destroyed; this runs after the base setup, so the switch and
            // pipe are already cached.
            Thing first = this.Position.GetFirstThing(map, ThingDef.Named("waterPipe"));
            if (first != null)
            {
                first.Destroy();
            }
        }

        public override Graphic Graphic
        {
            get
            {
                if (pipe.closed)
                {
                    return GraphicOff;
                }
                else
                {
                    return GraphicOn;
                }
            }
        }

        public static readonly Graphic GraphicOn = GraphicDatabase.Get<Graphic_Single>("Things/Building/Valve");

        public static readonly Graphic GraphicOff = GraphicDatabase.Get<Graphic_Single>("Things/Building/Valve_Off");
    }
}
