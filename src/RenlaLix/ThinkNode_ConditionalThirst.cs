/*
 * Think-tree condition that holds only for a pawn whose thirst need exists and is in the Parched
 * category.
 */
using Verse;
using Verse.AI;

namespace RenlaLix
{
    public class ThinkNode_ConditionalThirst : ThinkNode_Conditional
    {
        public override bool Satisfied(Pawn pawn)
        {
            var need = pawn.needs?.TryGetNeed<Need_Thirst>();
            return need != null && need.CurCategory == ThirstCategory.Parched;
        }
    }
}
