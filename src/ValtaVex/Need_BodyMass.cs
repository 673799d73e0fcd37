/*
 * Tracks a pawn's body mass as a seeking need whose target is zero while food is empty and
 * otherwise grows with fitness's distance from its midpoint. The level maps to five BMI bands and
 * to a body type, and NeedInterval applies that body type while the pawn is in bed, refreshing its
 * graphics and portrait.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex;

public class Need_BodyMass : Need_Seeker
{
	public override float CurInstantLevel
	{
		get
		{
			if (pawn.needs.TryGetNeed<Need_Food>().CurLevel <= 0f)
			{
				return 0f;
			}
			float num = 0.5f;
			Need_Fitness need_Fitness = pawn.needs.TryGetNeed<Need_Fitness>();
			// Fitness 0..1 maps to -0.5..0.5, and its absolute value is added to 0.5, so fitness
			// 0.2 gives 0.8 and fitness 0.5 gives 0.5.
			float max = GenMath.LerpDoubleClamped(0f, 1f, -0.5f, 0.5f, need_Fitness.CurLevel);
			return Mathf.Clamp01(num + Mathf.Abs(max));
		}
	}

	public BMI CurCategory
	{
		get
		{
			if (CurLevel < 0.15f)
			{
				return BMI.Emaciated;
			}
			if (CurLevel < 0.3f)
			{
				return BMI.Underweight;
			}
			if (CurLevel < 0.7f)
			{
				return BMI.Normal;
			}
			if (CurLevel < 0.85f)
			{
				return BMI.Overweight;
			}
			return BMI.Obese;
		}
	}

	public BodyTypeDef BodyForLevels
	{
		get
		{
			if (CurLevel < 0.15f)
			{
				return BodyTypeDefOf.Thin;
			}
			if (CurLevel < 0.3f)
			{
				return BodyTypeDefOf.Thin;
			}
			if (CurLevel < 0.7f)
			{
				if (pawn.gender != Gender.Female)
				{
					return BodyTypeDefOf.Male;
				}
				return BodyTypeDefOf.Female;
			}
			if (CurLevel < 0.85f)
			{
				if (pawn.gender != Gender.Female)
				{
					return BodyTypeDefOf.Male;
				}
				return BodyTypeDefOf.Female;
			}
			// Above 0.85, athletes become Hulk and everyone else Fat.
			if (pawn.needs.TryGetNeed<Need_Fitness>().CurCategory == FitnessCategory.Athelete)
			{
				return BodyTypeDefOf.Hulk;
			}
			return BodyTypeDefOf.Fat;
		}
	}

	public Need_BodyMass(Pawn pawn)
		: base(pawn)
	{
		// These thresholds match the CurCategory band edges.
		threshPercents = new System.Collections.Generic.List<float> { 0.15f, 0.3f, 0.7f, 0.85f };
	}

	public override void SetInitialLevel()
	{
		CurLevel = Rand.Range(0.4f, 0.6f);
	}

	public override void NeedInterval()
	{
		base.NeedInterval();
		if (pawn.InBed() && pawn.story.bodyType != BodyForLevels)
		{
			pawn.story.bodyType = BodyForLevels;
			pawn?.drawer?.renderer?.graphics?.ClearCache();
			pawn?.Drawer?.renderer?.graphics?.ResolveApparelGraphics();
			PortraitsCache.SetDirty(pawn);
		}
	}
}
