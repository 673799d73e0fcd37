/*
 * Shows an open or closed valve picture based on the pipe's closed flag, which the base valve sets
 * when flicked before redrawing.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
	public class Building_ValveGas : Building_Valve
	{
        public override Graphic Graphic
        {
            get
            {
                // Relies on pipe, which the base SpawnSetup caches.
                if(pipe.closed)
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
