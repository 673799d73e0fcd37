/*
 * Detects whether a pawn is being watched while bathing or using a toilet. Each LOS method filters
 * out pawns that never mind, scans things within a radius and asks the matching Cares method about
 * every other pawn found. On the first pawn that counts it gives the source the matching privacy
 * memory and returns true.
 */
using RimWorld;
using Verse;

namespace RenlaLix
{
    public static class PrivacyUtil
    {
        /// <summary>
        /// Radius is in cells. Returns false with no memory when privacy checks are off or the
        /// source is a prisoner, an animal or wild man, a nudist, or follows an ideo preferring
        /// nudity.
        /// </summary>
        public static bool BathingPrivacyLOS(Pawn source, float radius = 6f)
        {
            if (!RenlaLixMod.Settings.PrivacyChecks)
            {
                return false; //Doesnt care
            }
            if (source.IsPrisoner)
            {
                return false;
            }

            if (source.AnimalOrWildMan())
            {
                return false;
            }
            if (source.story.traits.HasTrait(TraitDefOf.Nudist))
            {
                return false;
            }
            if (source.Ideo != null && source.Ideo.IdeoPrefersNudity())
            {
                return false;
            }

            // The scan includes the source's own cell, hence the p != source test; it stops at the
            // first pawn that counts, so at most one memory is added per call.
            foreach (var item in GenRadial.RadialDistinctThingsAround(source.Position, source.Map, radius,
                                                                  true))
            {
                if (item is Pawn p && p != source && source.CaresIfSeenBathingBy(p))
                {
                    source.needs?.mood?.thoughts?.memories?.TryGainMemory(DubDef.WashPrivacy);
                    return true;
                }
            }
            return false;
        }


        public static bool CaresIfSeenBathingBy(this Pawn source, Pawn target)
        {
            if (target.RaceProps.Animal)
            {
                return false;
            }
            if (LovePartnerRelationUtility.LovePartnerRelationExists(
                                                 source, target))
            {
                return false; //Dont care they love you
            }


            if (source.Map.IsPlayerHome == false)
            {
                return false;
            }

            // The validator treats any cell whose edifice is a stall door as blocking sight.
            if (!GenSight.LineOfSight(source.Position, target.Position,
                                        source.Map, false, c => !(c.GetEdifice(source.Map) is Building_StallDoor)))
            {
                return false;
            }

            // Trait checks come before the gender test, so a woman with DislikesWomen minds
            // another woman watching, while one without the trait does not.
            if (source.story.traits.HasTrait(TraitDefOf.DislikesMen) && target.gender == Gender.Male)
            {
                return true;
            }
            if (source.story.traits.HasTrait(TraitDefOf.DislikesWomen) && target.gender == Gender.Female)
            {
                return true;
            }

            if (source.gender != target.gender)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Wider default radius and, unlike bathing, no nudist or ideo exemption; the player-home
        /// test sits here rather than in the Cares method.
        /// </summary>
        public static bool ToiletPrivacyLOS(Pawn source, float radius = 7f)
        {
            if (!RenlaLixMod.Settings.PrivacyChecks)
            {
                return false; //Doesnt care
            }
            if (source.IsPrisoner)
            {
                return false;
            }

            if (source.AnimalOrWildMan())
            {
                return false;
            }

            if (source.Map.IsPlayerHome == false)
            {
                return false;
            }
            foreach (var item in GenRadial.RadialDistinctThingsAround(source.Position, source.Map, radius,
                                                       true))
            {
                if (item is Pawn p && p != source && source.CaresIfSeenShittingBy(p))
                {
                    source.needs?.mood?.thoughts?.memories?.TryGainMemory(DubDef.ToiletPrivacy);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any non-animal, non-partner with line of sight counts, whatever their gender.
        /// </summary>
        public static bool CaresIfSeenShittingBy(this Pawn source, Pawn target)
        {
            if (target.RaceProps.Animal)
            {
                return false;
            }
            if (LovePartnerRelationUtility.LovePartnerRelationExists(
                                                 source, target))
            {
                return false; //Dont care they love you
            }
            if (!GenSight.LineOfSight(source.Position, target.Position,
                                        source.Map, false, c => !(c.GetEdifice(source.Map) is Building_StallDoor)))
            {
                return false;
            }
            return true; //No one should see you using the toilet
        }
    }
}
