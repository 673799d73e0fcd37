/*
 * Per-map hygiene state: two grid layers for sewage and fertilizer, a blockage manager, and a
 * lazily cached link to the map's HygienePipeMapComp. Every 1000 ticks it asks each blockable comp
 * to check for a blockage. Once the map finishes initializing it makes sure the map has a
 * fertilizer area, and it saves each grid under its own node.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RenlaLix
{
    public class MapComponent_Hygiene : MapComponent
    {
        public BlockageManager blockageManager = new BlockageManager();

        public GridLayer SewageGrid;

        public GridLayer Fertilizer;

        public bool MarkHeatingForDraw;

        private HygienePipeMapComp pipeComp;

        /// <summary>
        /// Looked up on first use and reused afterwards.
        /// </summary>
        public HygienePipeMapComp PipeComp => pipeComp ??= map.GetComponent<HygienePipeMapComp>();

        public MapComponent_Hygiene(Map map) : base(map)
        {
            SewageGrid = new GridLayer(map, new Color(0.4f, 0.3f, 0.1f));
            Fertilizer = new GridLayer(map, new Color(0.3f, 0.2f, 0.1f));
        }

        public override void FinalizeInit()
        {
            if (map.areaManager.Get<Area_Fertilizer>() == null)
            {
                map.areaManager.AllAreas.Add(new Area_Fertilizer(map.areaManager));
            }
        }

        public override void MapComponentTick()
        {
            if (Find.TickManager.TicksGame % 1000 == 0)
            {
                // Iterates a copy, so comps that change blockableComps during a check don't
                // disturb the loop.
                foreach (var comp in blockageManager.blockableComps.ToList())
                {
                    comp.CheckForBlockage();
                }
            }
        }

        public override void MapComponentUpdate()
        {
            // Cleared every frame, so whatever sets it must set it again each frame to keep it
            // true.
            MarkHeatingForDraw = false;
        }

        public void AddFertilizer(IntVec3 c)
        {
            Fertilizer.SetAt(c, Fertilizer.GridLimit, true, true, MapMeshFlag.Terrain);
        }

        public bool CanHaveSewage(IntVec3 c)
        {
            return c.InBounds(map) && !c.Impassable(map);
        }

        public float SewageFrom(List<IntVec3> cells)
        {
            return cells.Sum(c => SewageGrid.ValueAtFloat(c));
        }

        public override void ExposeData()
        {
            // If a node is absent when loading, that grid keeps the state the constructor gave it.
            if (Scribe.EnterNode("SewageGrid"))
            {
                SewageGrid.ExposeData();
                Scribe.ExitNode();
            }
            if (Scribe.EnterNode("Fertilizer"))
            {
                Fertilizer.ExposeData();
                Scribe.ExitNode();
            }
        }
    }
}
