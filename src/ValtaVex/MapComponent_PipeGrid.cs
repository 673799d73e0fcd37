/*
 * One int layer per PipeType covers all map cells, each starting at -1. rebuildPipeGrid clears one
 * layer and flood-fills it from the spawned pipes of that mode. It writes each network's ID both
 * to its cells and to the CompPipes on them, and the query methods then read that layer. nextID
 * only grows, so IDs handed out by earlier rebuilds are not reused while this component exists.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace ValtaVex
{
    /// <summary>
    /// Grid IDs per pipe mode and cell: cells joined by open pipes of one mode share an ID, a closed
    /// pipe gets an ID of its own, -1 is no pipe. IDs are unique over all modes.
    /// </summary>
    public class MapComponent_PipeGrid : MapComponent
    {
        public List<CompPipe> pipeComps = new List<CompPipe>();

        public int[,] grid;

        /// <summary>
        /// One counter shared by all modes and rebuilds; Clear does not reset it.
        /// </summary>
        private int nextID;

        public MapComponent_PipeGrid(Map map) : base(map)
        {
            grid = new int[System.Enum.GetValues(typeof(PipeType)).Length, map.cellIndices.NumGridCells];
            for (int m = 0; m < grid.GetLength(0); m++)
            {
                Clear(m);
            }
        }

        private void Clear(int m)
        {
            for (int i = 0; i < grid.GetLength(1); i++)
            {
                grid[m, i] = -1;
            }
        }

        public int IDAt(IntVec3 c, PipeType mode)
        {
            // Rows are indexed by the enum's numeric value, which must stay below the number of
            // PipeType values.
            return grid[(int)mode, map.cellIndices.CellToIndex(c)];
        }

        public bool ZoneAt(IntVec3 c, PipeType mode)
        {
            // True for any pipe cell, open or closed.
            return IDAt(c, mode) >= 0;
        }

        public bool PerfectMatch(IntVec3 c, PipeType mode, int gridID)
        {
            // A gridID of -1 also matches every cell without a pipe.
            return IDAt(c, mode) == gridID;
        }

        private IEnumerable<CompPipe> PipesAt(IntVec3 c, PipeType mode)
        {
            // Only things with comps can carry a CompPipe, and a single thing may carry several.
            return map.thingGrid.ThingsListAt(c).OfType<ThingWithComps>().SelectMany(t => t.GetComps<CompPipe>()).Where(p => p.mode == mode);
        }

        /// <summary>
        /// Floods out from every spawned pipe of the mode; added is a pipe not yet in the building
        /// lists.
        /// </summary>
        public void rebuildPipeGrid(PipeType mode, CompPipe added = null)
        {
            int m = (int)mode;
            Clear(m);
            // Seeds come from colonist buildings, the registered pipeComps and the added pipe. A
            // pipe listed twice does no harm, because a seed whose cell already has an ID is
            // skipped.
            IEnumerable<CompPipe> seeds = map.listerBuildings.allBuildingsColonist.SelectMany(b => b.GetComps<CompPipe>()).Concat(pipeComps).Append(added);
            // Null, unspawned and other-mode entries are dropped here, including the default added
            // of null.
            foreach (CompPipe seed in seeds.Where(p => p != null && p.mode == mode && p.parent.Spawned).ToList())
            {
                IntVec3 start = seed.parent.Position;
                // The cell was reached by an earlier flood, so this pipe already belongs to that
                // network.
                if (grid[m, map.cellIndices.CellToIndex(start)] >= 0)
                {
                    continue;
                }
                int id = nextID++;
                // A closed seed takes a fresh ID and does not spread, so it forms a network of one
                // cell.
                if (seed.closed)
                {
                    grid[m, map.cellIndices.CellToIndex(start)] = id;
                    seed.GridID = id;
                    continue;
                }
                // A depth-first flood with an explicit stack. A cell is marked when pushed, so it
                // is never pushed twice.
                Stack<IntVec3> open = new Stack<IntVec3>();
                open.Push(start);
                grid[m, map.cellIndices.CellToIndex(start)] = id;
                while (open.Count > 0)
                {
                    IntVec3 c = open.Pop();
                    // Every pipe of this mode on the cell gets the ID, including closed ones
                    // sharing the cell.
                    foreach (CompPipe p in PipesAt(c, mode))
                    {
                        p.GridID = id;
                    }
                    // Only the four cardinal neighbours count, so pipes touching diagonally are
                    // not joined.
                    foreach (IntVec3 d in GenAdj.CardinalDirections)
                    {
                        IntVec3 n = c + d;
                        // A neighbour joins only if it holds an open pipe of this mode, so a cell
                        // with only a closed pipe stops the flood. Open, closed, open in a row
                        // gives three IDs.
                        if (n.InBounds(map) && grid[m, map.cellIndices.CellToIndex(n)] < 0 && PipesAt(n, mode).Any(p => !p.closed))
                        {
                            grid[m, map.cellIndices.CellToIndex(n)] = id;
                            open.Push(n);
                        }
                    }
                }
            }
        }
    }
}
