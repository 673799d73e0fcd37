// Stand-in for the game host (Verse.AI): only what this program calls.
namespace Verse.AI
{
    public partial class ThinkNode_Priority : ThinkNode
    {
        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            foreach (ThinkNode n in subNodes)
            {
                ThinkResult r = n.TryIssueJobPackage(pawn, jobParams);
                if (r.IsValid) return r;
            }
            return ThinkResult.NoJob;
        }
    }
}
