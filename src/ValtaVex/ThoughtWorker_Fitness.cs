/*
 * Maps the pawn's Need_Fitness category to thought stages: VeryUnfit is stage 0, Unfit 1, VeryFit
 * 2 and Athelete 3. Fit, any other value and pawns without the need give no thought.
 */
using RimWorld;
using Verse;

namespace ValtaVex
{
	public class ThoughtWorker_Fitness : ThoughtWorker
	{
		public override ThoughtState CurrentStateInternal(Pawn p)
		{
			if (p.needs.TryGetNeed<Need_Fitness>() == null)
				return ThoughtState.Inactive;
			switch (p.needs.TryGetNeed<Need_Fitness>().CurCategory)
			{
				case FitnessCategory.Fit:
					return ThoughtState.Inactive;
				case FitnessCategory.VeryUnfit:
					return ThoughtState.ActiveAtStage(0);
				case FitnessCategory.Unfit:
					return ThoughtState.ActiveAtStage(1);
				case FitnessCategory.VeryFit:
					return ThoughtState.ActiveAtStage(2);
				case FitnessCategory.Athelete:
					return ThoughtState.ActiveAtStage(3);
                default:
					return ThoughtState.Inactive;
			}
		}
	}
}
