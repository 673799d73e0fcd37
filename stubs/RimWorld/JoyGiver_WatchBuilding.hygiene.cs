// Stand-in for the game host (RimWorld): only what this program calls.
using Verse;
using Verse.AI;

namespace RimWorld
{
    public partial class JoyGiver_WatchBuilding : JoyGiver_InteractBuilding
    {
        public override Job TryGivePlayJob(Pawn pawn, Thing t) => JobMaker.MakeJob(def.jobDef, t);
    }
}
