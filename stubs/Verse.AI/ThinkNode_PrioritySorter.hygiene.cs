// Stand-in for the game host (Verse.AI): only what this program calls.
using System.Linq;

namespace Verse.AI
{
    public partial class ThinkNode_PrioritySorter : ThinkNode
    {
        public float minPriority;
        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            foreach (ThinkNode n in subNodes.Where(n => n.GetPriority(pawn) > minPriority).OrderByDescending(n => n.GetPriority(pawn)))
            {
                ThinkResult r = n.TryIssueJobPackage(pawn, jobParams);
                if (r.IsValid) return r;
            }
            return ThinkResult.NoJob;
        }
    }
}
