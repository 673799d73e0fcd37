// Stand-in for the game host (Verse): only what this program calls.
using Verse.AI;

namespace Verse
{
    public partial class ThinkTreeDef : Def
    {
        public ThinkNode thinkRoot;
        public string insertTag;
    }
}
