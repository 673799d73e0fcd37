/*
 * Air per cell and gas sits in one array whose rows come from gas.Molecule and whose columns are
 * the map's cells. The array is filled with outdoor air at creation. Every DubUtils.fast ticks,
 * open doors mix their two sides and then each room is set to one value per gas. Exchange, breath
 * and vents change cells between those passes. The grid is saved as one ushort layer per gas.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    /// <summary>
    /// Gas per cell, CG[gas, cell], on a 0..1000 scale where 1000 is breathable air; checkCell gives
    /// the same value as a 0..1 fraction. Rooms mix their air, outdoor rooms take the planet's air
    /// and cells outside any room (walls) hold none.
    /// </summary>
    public class MapComponent_Air : MapComponent
    {
        public float[,] CG;

        public List<CompStorageTank> StorageTanks = new List<CompStorageTank>();

        public MapComponent_Air(Map map) : base(map)
        {
            // Rows come from gas.Molecule, and columns are the flat cell indices from cellIndices.
            CG = new float[gas.Molecule.Length, map.cellIndices.NumGridCells];
            float[] air = OutdoorAir();
            // Every cell starts with the outdoor mix, so gases OutdoorAir leaves at 0 start empty.
            for (int i = 0; i < map.cellIndices.NumGridCells; i++)
            {
                for (int g = 0; g < air.Length; g++)
                {
                    CG[g, i] = air[g];
                }
            }
        }

        /// <summary>
        /// Oxygen and nitrogen scale with the planet's Atmosphere; without a planet the air is
        /// breathable.
        /// </summary>
        public float[] OutdoorAir()
        {
            // Atmosphere comes from the first planet scenario part. A missing game, scenario, part
            // or planet falls back to 1.
            float atmosphere = Current.Game?.Scenario?.parts.OfType<ScenPart_Planet>().FirstOrDefault()?.planet?.Atmosphere ?? 1f;
            float[] air = new float[gas.Molecule.Length];
            // Gases 0 and 2 get 1000 times the atmosphere, so 0.4 gives 400; every other gas stays
            // at 0.
            air[0] = air[2] = 1000f * atmosphere;
            return air;
        }

        public float checkCell(int index, int g)
        {
            return CG[g, index] / 1000f;
        }

        public float checkCell(IntVec3 c, int g)
        {
            return checkCell(map.cellIndices.CellToIndex(c), g);
        }

        /// <summary>
        /// The inverse of Need_O2's bad-air test.
        /// </summary>
        public bool safeAir(IntVec3 c)
        {
            // Cells off the map are never breathable.
            if (!c.InBounds(map))
            {
                return false;
            }
            int i = map.cellIndices.CellToIndex(c);
            // The cell needs over half of full gas 0, over a fifth of gas 2, and under half of
            // gases 1 and 4. A cell at 600, 100, 300 and 0 for gases 0, 1, 2 and 4 passes; at 450
            // for gas 0 it fails.
            return checkCell(i, 0) > 0.5f && checkCell(i, 2) > 0.2f && checkCell(i, 1) < 0.5f && checkCell(i, 4) < 0.5f;
        }

        /// <summary>
        /// Breathing takes usage of O2 from the cell and gives time of CO2 and of water vapour.
        /// </summary>
        public void breath(int index, float usage, float time)
        {
            // Gas 0 stops at 0, and gases 1 and 7 stop at 1000, so values stay in range however
            // long a cell is breathed.
            CG[0, index] = Mathf.Max(CG[0, index] - usage, 0f);
            CG[1, index] = Mathf.Min(CG[1, index] + time, 1000f);
            CG[7, index] = Mathf.Min(CG[7, index] + time, 1000f);
        }

        public float Pressure(IntVec3 c)
        {
            // The mean of the fractions of gases 0 and 2. Full outdoor air at atmosphere 1 gives
            // 1, and a cell off the map gives 0.
            return c.InBounds(map) ? (checkCell(c, 0) + checkCell(c, 2)) / 2f : 0f;
        }

        public float checkPressureDifference(Building_Door door)
        {
            // Compares the cells in front of and behind the door along its facing. A cell at 1
            // next to one off the map gives a difference of 1.
            return Mathf.Abs(Pressure(door.Position + door.Rotation.FacingCell) - Pressure(door.Position - door.Rotation.FacingCell));
        }

        public void ventBuidling(Building_VentAir vent)
        {
            // A vent mixes its front and back cells the same way an open door does.
            Exchange(vent.Position + vent.Rotation.FacingCell, vent.Position - vent.Rotation.FacingCell);
        }

        public void Exchange(IntVec3 a, IntVec3 b)
        {
            // If either cell is off the map nothing moves, so doors and vents on the edge do not
            // mix.
            if (!a.InBounds(map) || !b.InBounds(map))
            {
                return;
            }
            int i = map.cellIndices.CellToIndex(a), j = map.cellIndices.CellToIndex(b);
            for (int g = 0; g < CG.GetLength(0); g++)
            {
                // Both cells take the mean for each gas: 800 and 200 become 500 each, keeping the
                // total.
                CG[g, i] = CG[g, j] = (CG[g, i] + CG[g, j]) / 2f;
            }
        }

        public override void MapComponentTick()
        {
            if (Find.TickManager.TicksGame % DubUtils.fast != 0)
            {
                return;
            }
            // Doors are mixed first, so the room averaging below spreads what crossed a door over
            // the whole room in the same pass.
            foreach (Building_Door door in map.listerBuildings.allBuildingsColonist.OfType<Building_Door>().Where(d => d.Open))
            {
                Exchange(door.Position + door.Rotation.FacingCell, door.Position - door.Rotation.FacingCell);
            }
            float[] outdoor = OutdoorAir();
            HashSet<Room> done = new HashSet<Room>();
            foreach (IntVec3 c in map.AllCells)
            {
                Room room = c.GetRoom(map);
                if (room == null)
                {
                    // Cells outside any room are emptied on every pass, whatever was moved into
                    // them.
                    for (int g = 0; g < outdoor.Length; g++)
                    {
                        CG[g, map.cellIndices.CellToIndex(c)] = 0f;
                    }
                }
                // The done set lets each room be averaged once, though the cell loop reaches it
                // from every one of its cells.
                if (room == null || !done.Add(room))
                {
                    continue;
                }
                // Built once per room so every gas reuses the same index list.
                List<int> cells = room.Cells.Select(x => map.cellIndices.CellToIndex(x)).ToList();
                for (int g = 0; g < outdoor.Length; g++)
                {
                    // Outdoor rooms are reset to the planet's air. Indoor rooms take their mean,
                    // so cells at 900 and 300 both become 600.
                    float v = room.UsesOutdoorTemperature ? outdoor[g] : cells.Average(i => CG[g, i]);
                    foreach (int i in cells)
                    {
                        CG[g, i] = v;
                    }
                }
            }
        }

        public override void MapComponentOnGUI()
        {
            // Drawing is handed to HAB_UI along with this component.
            HAB_UI.MapComponentOnGUI(this);
        }

        public override void ExposeData()
        {
            // CG is allocated in the constructor, so loading writes into the existing array, one
            // layer per gas.
            for (int g = 0; g < CG.GetLength(0); g++)
            {
                // k copies g so each lambda keeps its own gas index instead of sharing the loop
                // variable.
                int k = g;
                // Values are cast to ushort when saved, so the fraction is dropped and 512.7 saves
                // as 512.
                MapExposeUtility.ExposeUshort(map, c => (ushort)CG[k, map.cellIndices.CellToIndex(c)], (c, v) => CG[k, map.cellIndices.CellToIndex(c)] = v, "CG" + k);
            }
        }
    }
}
