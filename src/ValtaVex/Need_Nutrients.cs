/*
 * Models a nutrient need that only declines, losing a fixed amount each interval unless frozen,
 * and reports Deficient below 0.15, Low below 0.5, otherwise Normal.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace ValtaVex;

public class Need_Nutrients : Need
{
	private const float BaseFallPerTick = 1.1111111E-06f;

	public Nutrients CurCategory
	{
		get
		{
			if (CurLevel < 0.15f)
			{
				return Nutrients.Deficient;
			}
			if (CurLevel < 0.5f)
			{
				return Nutrients.Low;
			}
			return Nutrients.Normal;
		}
	}

	private float FallPerTick => 1.0000001E-05f;

	public override int GUIChangeArrow => 0;

	public Need_Nutrients(Pawn pawn)
		: base(pawn)
	{
		threshPercents = new List<float> { 0.15f, 0.5f };
	}

	public override void SetInitialLevel()
	{
		CurLevel = Rand.Range(0.5f, 1f);
	}

	public override void NeedInterval()
	{
		if (!base.IsFrozen)
		{
			// Each call removes 150 ticks' worth, 0.0015, so a full level empties after about 667
			// calls.
			CurLevel -= FallPerTick * 150f;
		}
	}
}
