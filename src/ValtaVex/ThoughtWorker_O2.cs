/*
 * Maps the pawn's Need_O2 category to thought stages: Low is stage 0, VeryLow 1 and Hypoxia 2.
 * Safe, any other value and pawns without the need give no thought.
 */
using RimWorld;
using Verse;

namespace ValtaVex
{
	public class ThoughtWorker_O2 : ThoughtWorker
	{
		public override ThoughtState CurrentStateInternal(Pawn p)
		{
			if (p.needs.TryGetNeed<Need_O2>() == null)
				return ThoughtState.Inactive;
			switch (p.needs.TryGetNeed<Need_O2>().CurCategory)
			{
				case O2Category.Safe:
					return ThoughtState.Inactive;
				case O2Category.Low:
					return ThoughtState.ActiveAtStage(0);
				case O2Category.VeryLow:
					return ThoughtState.ActiveAtStage(1);
				case O2Category.Hypoxia:
					return ThoughtState.ActiveAtStage(2);
				default:
					return ThoughtState.Inactive;
			}
		}
	}
}
