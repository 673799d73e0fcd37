/*
 * A pawn need whose level sorts into five fitness categories, split at 0.15, 0.3, 0.7 and 0.85.
 * The same points are given to threshPercents for the need bar. Each interval while not frozen
 * takes 0.0015, and each workout call adds 0.00002 times the activity level's numeric value.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace ValtaVex
{
    /// <summary>
    /// Falls slowly every interval; working out raises it each tick by the activity level.
    /// </summary>
    public class Need_Fitness : Need
    {
        public Need_Fitness(Pawn pawn) : base(pawn)
        {
            threshPercents = new List<float> { 0.15f, 0.3f, 0.7f, 0.85f };
        }

        public FitnessCategory CurCategory
        {
            get
            {
                // Each bound is exclusive, so exactly 0.3 counts as Fit.
                if (CurLevel < 0.15f)
                {
                    return FitnessCategory.VeryUnfit;
                }
                if (CurLevel < 0.3f)
                {
                    return FitnessCategory.Unfit;
                }
                if (CurLevel < 0.7f)
                {
                    return FitnessCategory.Fit;
                }
                if (CurLevel < 0.85f)
                {
                    return FitnessCategory.VeryFit;
                }
                return FitnessCategory.Athelete;
            }
        }

        public override void NeedInterval()
        {
            if (!IsFrozen)
            {
                // At 0.0015 per interval a full bar empties after about 667 intervals; the
                // CurLevel setter keeps the level within the need's range.
                CurLevel -= 1E-05f * 150f;
            }
        }

        public void workout(ActivityLevel level)
        {
            // The enum is cast to int, so a level whose value is 3 adds 0.00006 per call.
            CurLevel += (int)level * 2E-05f;
        }
    }
}
