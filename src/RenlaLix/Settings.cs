/*
 * Mod-wide options saved and loaded through ExposeData: need toggles, which groups of pawns get
 * which need, drink packing numbers, and six lists of body, race and hediff names split between
 * bladder and hygiene. Each Look call passes the same default as the field's initializer, so a key
 * absent from the file loads as the initial value. Three of the flags are static, so they belong
 * to the type rather than to the instance that RenlaLixMod keeps.
 */
using System.Collections.Generic;
using Verse;

namespace RenlaLix
{
    public class Settings : ModSettings
    {
        /// <summary>
        /// Static, so loading any Settings instance overwrites this shared value; the same holds
        /// for ThirstNeed and PetsGetThirst.
        /// </summary>
        public static bool LiteMode;

        public static bool ThirstNeed = true;

        public static bool PetsGetThirst = true;

        public bool FertilizerVisible = true;

        public bool AllowDrinkPacking = true;

        public bool AllowModdedDrinks = true;

        public bool PrivacyChecks = true;

        public bool BladderNeed = true;

        public bool HygieneNeed = true;

        public bool OverrideNd;

        public bool AllowNonHuman;

        public bool GuestsGetBladder = true;

        public bool GuestsGetHygiene = true;

        public bool PrisonersGetBladder = true;

        public bool PrisonersGetHygiene = true;

        public bool AnimalsGetBladder;

        public bool PetsGetBladder;

        public int DrinkCount = 2;

        public int DrinkMin = 1;

        public float DrinkPackSearchRange = 100f;

        /// <summary>
        /// These six string lists match the shape of NeedExemptions' BodyDefs, RaceDefs and
        /// Hediffs, with one set for bladder and one for hygiene.
        /// </summary>
        public List<string> BladderBody = new List<string>();

        public List<string> BladderRace = new List<string>();

        public List<string> BladderHediff = new List<string>();

        public List<string> HygieneBody = new List<string>();

        public List<string> HygieneRace = new List<string>();

        public List<string> HygieneHediff = new List<string>();

        public override void ExposeData()
        {
            base.ExposeData();
            // Keys come from nameof, so renaming a field changes its saved key, and values stored
            // under the old key no longer load into it.
            Scribe_Values.Look(ref LiteMode, nameof(LiteMode), false);
            Scribe_Values.Look(ref ThirstNeed, nameof(ThirstNeed), true);
            Scribe_Values.Look(ref PetsGetThirst, nameof(PetsGetThirst), true);
            Scribe_Values.Look(ref FertilizerVisible, nameof(FertilizerVisible), true);
            Scribe_Values.Look(ref AllowDrinkPacking, nameof(AllowDrinkPacking), true);
            Scribe_Values.Look(ref AllowModdedDrinks, nameof(AllowModdedDrinks), true);
            Scribe_Values.Look(ref PrivacyChecks, nameof(PrivacyChecks), true);
            Scribe_Values.Look(ref BladderNeed, nameof(BladderNeed), true);
            Scribe_Values.Look(ref HygieneNeed, nameof(HygieneNeed), true);
            Scribe_Values.Look(ref OverrideNd, nameof(OverrideNd), false);
            Scribe_Values.Look(ref AllowNonHuman, nameof(AllowNonHuman), false);
            Scribe_Values.Look(ref GuestsGetBladder, nameof(GuestsGetBladder), true);
            Scribe_Values.Look(ref GuestsGetHygiene, nameof(GuestsGetHygiene), true);
            Scribe_Values.Look(ref PrisonersGetBladder, nameof(PrisonersGetBladder), true);
            Scribe_Values.Look(ref PrisonersGetHygiene, nameof(PrisonersGetHygiene), true);
            Scribe_Values.Look(ref AnimalsGetBladder, nameof(AnimalsGetBladder), false);
            Scribe_Values.Look(ref PetsGetBladder, nameof(PetsGetBladder), false);
            Scribe_Values.Look(ref DrinkCount, nameof(DrinkCount), 2);
            Scribe_Values.Look(ref DrinkMin, nameof(DrinkMin), 1);
            Scribe_Values.Look(ref DrinkPackSearchRange, nameof(DrinkPackSearchRange), 100f);
            // LookMode.Value saves the strings themselves rather than references.
            Scribe_Collections.Look(ref BladderBody, nameof(BladderBody), LookMode.Value);
            Scribe_Collections.Look(ref BladderRace, nameof(BladderRace), LookMode.Value);
            Scribe_Collections.Look(ref BladderHediff, nameof(BladderHediff), LookMode.Value);
            Scribe_Collections.Look(ref HygieneBody, nameof(HygieneBody), LookMode.Value);
            Scribe_Collections.Look(ref HygieneRace, nameof(HygieneRace), LookMode.Value);
            Scribe_Collections.Look(ref HygieneHediff, nameof(HygieneHediff), LookMode.Value);
            // Scribe_Collections can leave a list null when its node is absent, so after loading
            // each null list is replaced with an empty one.
            if (Scribe.mode == LoadSaveMode.PostLoadInit)
            {
                BladderBody ??= new List<string>();
                BladderRace ??= new List<string>();
                BladderHediff ??= new List<string>();
                HygieneBody ??= new List<string>();
                HygieneRace ??= new List<string>();
                HygieneHediff ??= new List<string>();
            }
        }
    }
}
