/*
 * Models a wind-driven gas collector whose wind path is a strip 5 cells wide and 8 long beside the
 * building. CalculateCells produces that strip both for the placement ghost and for the building.
 * Every 250 ticks the building rescans the strip for roofs and wind-blocking things. On a faster
 * interval, while powered, it turns wind speed into an output that shrinks for each blocked cell
 * and pushes it into storage tanks on its gas grid as compound 1. The pipe, power and air
 * components are cached in SpawnSetup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Verse;
using UnityEngine;
using RimWorld;

namespace ValtaVex
{
    public class WindTrap_Utitty
    {
        /// <summary>
        /// Yields a strip 5 wide and 8 deep on one side of center, always at y 0. North uses rectA:
        /// for center (10,0,10) it yields x 8 to 12 and z 12 to 19, 40 cells. South uses rectB with
        /// num -1: z runs from 10-1-7-1 = 1 to 10-1-1 = 8, the mirror strip. East and West do the
        /// same along x.
        /// </summary>
        public static IEnumerable<IntVec3> CalculateCells(IntVec3 center, Rot4 rot, IntVec2 size)
        {
            CellRect rectA = new CellRect();
            CellRect rectB = new CellRect();
            int num = 0;
            int num1;
            int num2;
            if ((rot == Rot4.North || rot == Rot4.East))
            {
                num1 = 7;
                num2 = 3;
            }
            else
            {
                num1 = 3;
                num2 = 7;
                // The -1 shift makes the South and West strips start two cells from center, like
                // North and East.
                num = -1;
            }
            int num3;
            // North and South lay the strip along z; East and West lay it along x.
            if (!rot.IsHorizontal)
            {
                rectA.minZ = center.z + 2 + num;
                rectA.maxZ = center.z + 2 + num1 + num;
                rectB.minZ = center.z - 1 - num2 + num;
                rectB.maxZ = center.z - 1 + num;
                rectA.minX = center.x - 2;
                rectB.minX = rectA.minX;
                rectA.maxX = center.x + 2;
                rectB.maxX = rectA.maxX;
            }
            else
            {
                rectA.minX = center.x + 2 + num;
                rectA.maxX = center.x + 2 + num1 + num;
                rectB.minX = center.x - 1 - num2 + num;
                rectB.maxX = center.x - 1 + num;
                rectA.minZ = center.z - 2;
                rectB.minZ = rectA.minZ;
                rectA.maxZ = center.z + 2;
                rectB.maxZ = rectA.maxZ;
            }
            if ((rot == Rot4.North || rot == Rot4.East))
            {
                int z = rectA.minZ;
                while (z <= rectA.maxZ)
                {
                    int x = rectA.minX;
                    while (x <= rectA.maxX)
                    {
                        yield return new IntVec3(x, 0, z);
                        num3 = x;
                        x = num3 + 1;
                    }
                    num3 = z;
                    z = num3 + 1;
                }
            }
            else
            {
                int z = rectB.minZ;
                while (z <= rectB.maxZ)
                {
                    int x = rectB.minX;
                    while (x <= rectB.maxX)
                    {
                        yield return new IntVec3(x, 0, z);
                        num3 = x;
                        x = num3 + 1;
                    }
                    num3 = z;
                    z = num3 + 1;
                }
            }
        }
    }
    #region Place worker
    public class PlaceWorker_WindTrap : PlaceWorker
    {
        public override void DrawGhost(ThingDef def,IntVec3 center,Rot4 rot,Color ghostCol,Thing thing = null)
        {
            // Outlines the same cells the building later scans, so the ghost shows where blockers
            // will count.
            GenDraw.DrawFieldEdges(WindTrap_Utitty.CalculateCells(center, rot, def.size).ToList<IntVec3>());
        }
    }
    #endregion place worker
    public class Building_windTrap : Building
    {
        public CompPowerTrader poowa;
        private CompPipe gasPipe;
        public MapComponent_Air airComp;

        public bool co2incident;
        public bool toxicincident;

        /// <summary>
        /// Recomputed on each powered fast-interval tick.
        /// </summary>
        private float cachedCO2Output;

        /// <summary>
        /// Filled on the first recalculation and kept after that; the cells depend only on
        /// position, rotation and size.
        /// </summary>
        private List<IntVec3> windPathCells = new List<IntVec3>();

        /// <summary>
        /// Parallel to windPathBlockedCells, with one entry per blocked cell; the entry is null
        /// where a roof blocks.
        /// </summary>
        private List<Thing> windPathBlockedByThings = new List<Thing>();

        private List<IntVec3> windPathBlockedCells = new List<IntVec3>();

        public string loop = "placeholderloop";

        public override Graphic Graphic
        {
            get
            {
                return base.Graphic;
            }
        }

        public int gasGridID
        {
            get
            {
                return gasPipe.GridID;
            }
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            gasPipe = GetComps<CompPipe>().FirstOrDefault<CompPipe>(delegate (CompPipe p)
            {
                return p.mode == PipeType.Gas;
            });
            poowa = base.GetComp<CompPowerTrader>();
            airComp = this.Map.GetComponent<MapComponent_Air>();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look<bool>(ref toxicincident, "toxicincident",false,false);
            Scribe_Values.Look<bool>(ref co2incident, "co2incident",false,false);
        }

        public override void PostMapInit()
        {
            base.PostMapInit();
        }

        /// <summary>
        /// Finds the storage tanks of colonist buildings with a pipe on this gas grid. It then
        /// pushes the remaining amount into the first tank that needsGas(g) and takes push's return
        /// as what is left. It stops when nothing remains or no tank needs the compound, and any
        /// remainder goes nowhere. The query is lazy, so each pass filters the buildings again.
        /// </summary>
        public void refillCompound(int g,float f)
        {
            IEnumerable<CompStorageTank> compTank = this.Map.listerBuildings.allBuildingsColonist
                .Where(x => x.GetComps<CompPipe>().Any(p => p.GridID == gasGridID))
                .Select(x => x.GetComp<CompStorageTank>()).OfType<CompStorageTank>();
            while (f > 0f)
            {
                CompStorageTank compStorageTank = null;
                compStorageTank = compTank.FirstOrDefault((CompStorageTank x) => x.needsGas(g));
                if (compStorageTank == null)
                {
                    break;
                }
                f = compStorageTank.push(g, f);
            }
        }
        private void RecalculateBlockages()
        {
            if (windPathCells.Count == 0)
            {
                IEnumerable<IntVec3> collection = WindTrap_Utitty.CalculateCells(Position, Rotation, def.size);
                windPathCells.AddRange(collection);
            }
            windPathBlockedCells.Clear();
            windPathBlockedByThings.Clear();
            for (int i = 0; i < windPathCells.Count; i++)
            {
                IntVec3 intVec = windPathCells[i];
                // A roofed cell counts as blocked without checking the things on it.
                if (Map.roofGrid.Roofed(intVec))
                {
                    windPathBlockedByThings.Add(null);
                    windPathBlockedCells.Add(intVec);
                    continue;
                }
                List<Thing> list = Map.thingGrid.ThingsListAt(intVec);
                for (int j = 0; j < list.Count; j++)
                {
                    Thing thing = list[j];
                    // Records only the first wind-blocking thing per cell, so each cell counts
                    // once.
                    if (thing.def.blockWind)
                    {
                        windPathBlockedByThings.Add(thing);
                        windPathBlockedCells.Add(intVec);
                        break;
                    }
                }
            }
        }
        public override void Tick()
        {
            base.Tick();
            // The blocked lists are empty until the first 250-tick pass, so output before then is
            // not reduced.
            if ((Find.TickManager.TicksGame + base.thingIDNumber.HashOffset()) % 250 == 0)
            {
                RecalculateBlockages();
            }
            if ((Find.TickManager.TicksGame + base.thingIDNumber.HashOffset()) % DubUtils.fast == 0)
            {
                if (poowa.PowerOn)
                {
                    // For example, wind 1.0 with 2 blocked cells gives 45 × 0.8 × 0.8 = 28.8. Wind
                    // 2.0 is capped at 1.5, which gives 67.5 when no cell is blocked.
                    float num = Mathf.Min(base.Map.windManager.WindSpeed, 1.5f);
                    cachedCO2Output = 45f * num;
                    for (int i = 0; i < windPathBlockedCells.Count; i++)
                    {
                        cachedCO2Output *= 0.8f;
                    }
                    if (cachedCO2Output > 0f)
                    {
                        refillCompound(1, cachedCO2Output);
                    }
                }
            }
        }

        public override string GetInspectString()
        {
            StringBuilder inspectLine = new StringBuilder();
            inspectLine.Append(base.GetInspectString());
            if(windPathBlockedCells.Count > 0)
            {
                inspectLine.AppendLine();
                Thing thing = null;
                // Reports the first blocked cell: the blocking thing's label, or the roof message
                // when that entry is null.
                if(windPathBlockedByThings != null)
                {
                    thing = windPathBlockedByThings[0];
                }
                if(thing != null)
                {
                    inspectLine.Append("WindTurbine_WindPathIsBlockedBy".Translate() + " " + thing.Label);
                }
                else
                {
                    inspectLine.Append("WindTurbine_WindPathIsBlockedByRoof".Translate());
                }
            }
            return inspectLine.ToString(); 
        }
    }
}
