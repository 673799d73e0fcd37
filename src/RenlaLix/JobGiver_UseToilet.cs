/*
 * Finds the closest usable toilet for a pawn whose bladder priority, inherited from
 * JobGiver_PoopOutside, is above zero.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobGiver_UseToilet : JobGiver_PoopOutside
{
    public override Job TryGiveJob(Pawn pawn)
    {
        if (GetPriority(pawn) <= 0f)
        {
            return null;
        }
        // Candidates are the toilets on sewage nets whose PushSewage(0f) returns true, plus every
        // latrine on the map whatever its nets.
        IEnumerable<Thing> toilets = pawn.Map.PipeNet().PipeNets.Where(n => n.NetType == (int)PipeType.Sewage && n.PushSewage(0f)).SelectMany(n => n.Toilets)
            .Concat(pawn.Map.listerThings.AllThings.OfType<Building_Latrine>());
        // The candidates are passed as the search set, and each one must still pass the validator,
        // including being a Building_AssignableFixture.
        Thing toilet = GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, ThingRequest.ForGroup(ThingRequestGroup.BuildingArtificial), PathEndMode.Touch, TraverseParms.For(pawn), 9999f,
            t => t is Building_AssignableFixture f && f.Working().Accepted && f.PawnAllowed(pawn).Accepted && !t.IsForbidden(pawn) && pawn.CanReserve(t), toilets);
        return toilet == null ? null : JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHUseToilet"), toilet);
    }
}
