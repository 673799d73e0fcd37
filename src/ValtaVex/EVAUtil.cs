using Verse;
using Verse.AI;

namespace ValtaVex
{
    public static class EVAUtil
    {
        public static outfitStatus pawnStatus(Pawn pawn)
        {
            return pawn.SuitedUp() ? outfitStatus.Full : outfitStatus.Empty;
        }

        public static outfitStatus lockerStatus(Building_suitStation station)
        {
            return station.EVAsuit != null ? outfitStatus.Full : outfitStatus.Empty;
        }

        /// <summary>
        /// Full when the pawn needs a suit, noneNeeded when it already wears one.
        /// </summary>
        public static outfitStatus outfitNeeded(Pawn pawn)
        {
            return pawn.SuitedUp() ? outfitStatus.noneNeeded : outfitStatus.Full;
        }

        /// <summary>
        /// The closest usable station holding a suit for an unsuited pawn, or an empty one for a
        /// suited pawn.
        /// </summary>
        public static Thing FindBestEVA(Pawn pawn, Map map)
        {
            outfitStatus wanted = outfitNeeded(pawn) == outfitStatus.Full ? outfitStatus.Full : outfitStatus.Empty;
            return GenClosest.ClosestThingReachable(pawn.Position, map, ThingRequest.ForDef(DubDef.SuitStation), PathEndMode.Touch, TraverseParms.For(pawn, Danger.Deadly), 9999f,
                t => t is Building_suitStation s && lockerStatus(s) == wanted && !t.IsForbidden(pawn) && pawn.CanReserve(t));
        }
    }
}
