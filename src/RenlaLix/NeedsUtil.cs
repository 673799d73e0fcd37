/*
 * Decides which of three mod needs (thirst, bladder, hygiene) a pawn should carry. IsHygieneNeed
 * tests membership in that set by def reference. ShouldHaveNeed runs a chain of early-return
 * rejections for whichever of the three defs it is given, then falls through to true. Each branch
 * checks the need's own on/off setting, a body gate for non-human non-animals, body, race and
 * hediff exemption lists, intelligence, then guest, prisoner and faction status. The exemption
 * lists come from the mod settings when OverrideNd is on and from the need def's Exemptions
 * otherwise.
 */
using RimWorld;
using System.Linq;
using Verse;

namespace RenlaLix
{
    public static class NeedsUtil
    {
        /// <summary>
        /// True only for the three needs the mod adds; defs are compared by reference, not by name.
        /// </summary>
        public static bool IsHygieneNeed(NeedDef nd)
        {
            if (nd == DubDef.DBHThirst || nd == DubDef.Bladder || nd == DubDef.Hygiene)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false as soon as any rule rejects the pawn; any def other than the three handled
        /// here, and any pawn that passes every check, gets true.
        /// </summary>
        public static bool ShouldHaveNeed(Pawn pawn, NeedDef nd)
        {
            if (nd == DubDef.Bladder)
            {
                if (RenlaLixMod.Settings?.BladderNeed == false)
                {
                    return false;
                }
                if (RenlaLixMod.Settings?.OverrideNd != true && RenlaLixMod.Settings?.AllowNonHuman != true && pawn.def.race.body != BodyDefOf.Human && !pawn.RaceProps.Animal)
                {
                    return false;
                }
                if (!pawn.RaceProps.EatsFood)
                {
                    return false;
                }
                // Bodies are matched by the body def's defName; with OverrideNd the settings list
                // replaces the def's list entirely rather than adding to it.
                if ((RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.BladderBody : DubDef.Bladder.Exemptions.BodyDefs).Contains(pawn.def.race.body.defName))
                {
                    return false;
                }
                if ((RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.BladderRace : DubDef.Bladder.Exemptions.RaceDefs).Contains(pawn.def.defName))
                {
                    return false;
                }
                // One hediff anywhere in the pawn's health set whose def name is on the list is
                // enough to exempt the pawn.
                foreach (var hediff in RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.BladderHediff : DubDef.Bladder.Exemptions.Hediffs)
                {
                    if (pawn.health.hediffSet.hediffs.Any(x => x.def.defName == hediff))
                    {
                        return false;
                    }
                }
                // Intelligence enums are compared by their integer order, so a pawn ranked below
                // the need's minIntelligence is rejected.
                if ((int)pawn.RaceProps.intelligence < (int)nd.minIntelligence)
                {
                    return false;
                }
                // Guests hosted by the player are rejected when the guest toggle is off; colony
                // prisoners are left for the prisoner rule below.
                if (!RenlaLixMod.Settings.GuestsGetBladder && pawn.guest?.HostFaction == Faction.OfPlayerSilentFail && !pawn.IsPrisonerOfColony)
                {
                    return false;
                }
                // A pawn with no host faction that is neither prisoner, colonist nor the player's own
                // gets no need. This covers raiders and wild or unowned animals.
                if (pawn.guest?.HostFaction == null && !pawn.IsPrisoner && !pawn.IsColonist && pawn.Faction?.IsPlayer != true)
                {
                    return false;
                }
                if (!RenlaLixMod.Settings.PrisonersGetBladder && pawn.IsPrisoner)
                {
                    return false;
                }
                // Animals without a training tracker count as non-pets and those with one count as
                // pets, each governed by its own toggle.
                if (RenlaLixMod.Settings.AnimalsGetBladder == false && pawn.RaceProps.Animal && pawn.training == null)
                {
                    return false;
                }
                if (RenlaLixMod.Settings.PetsGetBladder == false && pawn.RaceProps.Animal && pawn.training != null)
                {
                    return false;
                }
            }
            if (nd == DubDef.Hygiene)
            {
                if (RenlaLixMod.Settings.HygieneNeed == false)
                {
                    return false;
                }
                if (RenlaLixMod.Settings.OverrideNd != true && RenlaLixMod.Settings.AllowNonHuman != true && pawn.def.race.body != BodyDefOf.Human && !pawn.RaceProps.Animal)
                {
                    return false;
                }
                if ((RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.HygieneBody : DubDef.Hygiene.Exemptions.BodyDefs).Contains(pawn.def.race.body.defName))
                {
                    return false;
                }
                if ((RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.HygieneRace : DubDef.Hygiene.Exemptions.RaceDefs).Contains(pawn.def.defName))
                {
                    return false;
                }
                foreach (var hediff in RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.HygieneHediff : DubDef.Hygiene.Exemptions.Hediffs)
                {
                    if (pawn.health.hediffSet.hediffs.Any(x => x.def.defName == hediff))
                    {
                        return false;
                    }
                }
                if ((int)pawn.RaceProps.intelligence < (int)nd.minIntelligence)
                {
                    return false;
                }
                if (!RenlaLixMod.Settings.GuestsGetHygiene && pawn.guest?.HostFaction == Faction.OfPlayerSilentFail && !pawn.IsPrisonerOfColony)
                {
                    return false;
                }
                // Unlike the bladder branch there is no player-faction exception here, so a
                // player-faction pawn with no host faction that is neither prisoner nor colonist
                // gets no hygiene need.
                if (pawn.guest?.HostFaction == null && !pawn.IsPrisoner && !pawn.IsColonist)
                {
                    return false;
                }
                if (!RenlaLixMod.Settings.PrisonersGetHygiene && pawn.IsPrisoner)
                {
                    return false;
                }
            }
            if (nd == DubDef.DBHThirst)
            {
                // This reads Settings unqualified while the other branches go through
                // RenlaLixMod.Settings.
                if (Settings.ThirstNeed == false)
                {
                    return false;
                }
                if (RenlaLixMod.Settings?.OverrideNd != true && RenlaLixMod.Settings?.AllowNonHuman != true && pawn.def.race.body != BodyDefOf.Human && !pawn.RaceProps.Animal)
                {
                    return false;
                }
                // Thirst reads the bladder exemption lists here and the bladder guest and prisoner
                // toggles below, so editing those also changes who gets thirst.
                if ((RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.BladderBody : DubDef.Bladder.Exemptions.BodyDefs).Contains(pawn.def.race.body.defName))
                {
                    return false;
                }
                if ((RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.BladderRace : DubDef.Bladder.Exemptions.RaceDefs).Contains(pawn.def.defName))
                {
                    return false;
                }
                foreach (var hediff in RenlaLixMod.Settings.OverrideNd ? RenlaLixMod.Settings.BladderHediff : DubDef.Bladder.Exemptions.Hediffs)
                {
                    if (pawn.health.hediffSet.hediffs.Any(x => x.def.defName == hediff))
                    {
                        return false;
                    }
                }
                if ((int)pawn.RaceProps.intelligence < (int)nd.minIntelligence)
                {
                    return false;
                }
                if (!pawn.RaceProps.EatsFood)
                {
                    return false;
                }
                if (!RenlaLixMod.Settings.GuestsGetBladder && pawn.guest?.HostFaction == Faction.OfPlayerSilentFail && !pawn.IsPrisonerOfColony)
                {
                    return false;
                }
                if (pawn.guest?.HostFaction == null && !pawn.IsPrisoner && !pawn.IsColonist && pawn.Faction?.IsPlayer != true)
                {
                    return false;
                }
                if (!RenlaLixMod.Settings.PrisonersGetBladder && pawn.IsPrisoner)
                {
                    return false;
                }
                // Animals get thirst only when pets are allowed it, they have a training tracker
                // and they belong to the player's faction; no separate toggle covers other
                // animals.
                if (pawn.RaceProps.Animal)
                {
                    if (Settings.PetsGetThirst == false)
                    {
                        return false;
                    }
                    if (pawn.training == null)
                    {
                        return false;
                    }
                    if (pawn.Faction != Faction.OfPlayerSilentFail)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
