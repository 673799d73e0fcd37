/*
 * A thought that is active while the pawn wears neither apparel named Apparel_EVAsuit nor
 * Apparel_EVAsuitHelmet. Wearing either one turns it off. Matching is by exact defName.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace ValtaVex
{
	public class ThoughtWorker_Claustrophile : ThoughtWorker
	{
		public override ThoughtState CurrentStateInternal(Pawn p)
		{
			bool hasSuit = false;
			bool hasHelmet = false;;
			List<Apparel> wornApparel = p.apparel.WornApparel;
			for (int i = 0; i < wornApparel.Count; i++)
			{
				string n = wornApparel[i].def.defName;
				if (n== "Apparel_EVAsuit")
                {
					hasSuit = true;
                }
				if (n == "Apparel_EVAsuitHelmet")
                {
					hasHelmet = true;
                }
			}
			if (!hasSuit && !hasHelmet)
            {
				return true;
            }
			return false;
		}
	}
}
