/*
 * Per-map registry of pipe comps that groups them into PlumbingNet networks, with a separate
 * rebuild for each pipe mode. Registering or removing a pipe only flags its mode in DirtyGrids.
 * The nets themselves are rebuilt lazily by RegenGrids, which runs at the start of every map tick
 * and before every ZoneAt query, so ticks and zone queries see nets built from the current pipe
 * list. A static dictionary keyed by map uniqueID lets code find a map's instance, and the
 * constructor and MapRemoved keep that table and loccachecomp in step with the map's lifetime.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RenlaLix
{
    public class HygienePipeMapComp : MapComponent
    {
        /// <summary>
        /// Maps each live map's uniqueID to its component; entries are added in the constructor and
        /// removed in MapRemoved.
        /// </summary>
        public static Dictionary<int, HygienePipeMapComp> DBHComps = new Dictionary<int, HygienePipeMapComp>();

        public static HygienePipeMapComp loccachecomp;

        public List<PlumbingNet> PipeNets = new List<PlumbingNet>();

        public List<CompPipe> Pipes = new List<CompPipe>();

        /// <summary>
        /// One flag per pipe mode, indexed by (int)PipeType; with four slots, mode values must stay
        /// within 0 to 3.
        /// </summary>
        public bool[] DirtyGrids = new bool[4];

        /// <summary>
        /// Only ever incremented, so a NetID is not handed out twice within this component's life.
        /// </summary>
        public int NextNetID;

        public HygienePipeMapComp(Map map) : base(map)
        {
            DBHComps[map.uniqueID] = this;
            // Cleared here and in MapRemoved, so the field is unset after any component is created
            // and after its own map is removed.
            loccachecomp = null;
        }

        public override void MapRemoved()
        {
            DBHComps.Remove(map.uniqueID);
            if (loccachecomp == this)
            {
                loccachecomp = null;
            }
        }

        public override void MapComponentTick()
        {
            RegenGrids();
            foreach (var net in PipeNets)
            {
                net.Tick();
            }
        }

        public void RegisterPipe(CompPipe pipe, bool respawningAfterLoad)
        {
            // The Contains check keeps a pipe from being listed twice when it registers again.
            if (!Pipes.Contains(pipe))
            {
                Pipes.Add(pipe);
            }
            DirtyPipeGrid(pipe.mode);
        }

        public void DeregisterPipe(CompPipe pipe)
        {
            Pipes.Remove(pipe);
            DirtyPipeGrid(pipe.mode);
        }

        public void DirtyPipeGrid(PipeType mode)
        {
            DirtyGrids[(int)mode] = true;
        }

        public bool ZoneAt(IntVec3 c, PipeType mode)
        {
            RegenGrids();
            return PipeNets.Any(x => x.NetType == (int)mode && x.cells.Contains(c));
        }

        /// <summary>
        /// Rebuilds the nets of every dirty mode: pipes joined through cardinally adjacent cells
        /// form one net. A closed valve joins nothing and makes a net of its own.
        /// </summary>
        public void RegenGrids()
        {
            for (var m = 0; m < DirtyGrids.Length; m++)
            {
                if (!DirtyGrids[m])
                {
                    continue;
                }
                DirtyGrids[m] = false;
                // The old nets of this mode are dropped, and every pipe of the mode is given a
                // fresh net reference below.
                PipeNets.RemoveAll(x => x.NetType == m);
                var modePipes = Pipes.Where(x => (int)x.mode == m).ToList();
                // Cell-to-pipe lookup for the neighbour tests; if two pipes cover the same cell,
                // the one later in the list wins.
                var byCell = new Dictionary<IntVec3, CompPipe>();
                foreach (var pipe in modePipes)
                {
                    foreach (var c in pipe.parent.OccupiedRect())
                    {
                        byCell[c] = pipe;
                    }
                }
                var done = new HashSet<CompPipe>();
                foreach (var start in modePipes)
                {
                    // HashSet.Add returns false for pipes already swept into an earlier net, so
                    // each pipe joins exactly one net per rebuild.
                    if (!done.Add(start))
                    {
                        continue;
                    }
                    // IP receives PipeNets.Count, which is the index the Add at the end of this
                    // iteration gives the net.
                    var net = new PlumbingNet { NetType = m, NetID = NextNetID++, IP = PipeNets.Count, MapComp = start.MapComp };
                    var open = new Queue<CompPipe>();
                    open.Enqueue(start);
                    while (open.Count > 0)
                    {
                        var pipe = open.Dequeue();
                        pipe.pipeNetRef = net;
                        pipe.GridID = net.NetID;
                        net.PipedThings.Add(pipe.parent);
                        foreach (var c in pipe.parent.OccupiedRect())
                        {
                            net.cells.Add(c);
                            if (pipe.closed)
                            {
                                continue;
                            }
                            foreach (var d in GenAdj.CardinalDirections)
                            {
                                // Breadth-first walk: a neighbour is queued only if it is open and
                                // not yet claimed, so closed pipes are reached only as a start.
                                // Example: pipes A, B and C in a row with B closed give three
                                // nets, {A}, {B} and {C}.
                                if (byCell.TryGetValue(c + d, out var next) && !next.closed && done.Add(next))
                                {
                                    open.Enqueue(next);
                                }
                            }
                        }
                    }
                    // InitNet runs only after the net's pipes, things and cells have all been
                    // collected.
                    net.InitNet();
                    PipeNets.Add(net);
                }
            }
        }
    }
}
