/*
 * Static def references filled by name: the DefOf attribute binds each field to the def whose
 * defName matches it, e.g. DBHThirst to a NeedDef named DBHThirst. The static constructor calls
 * EnsureInitializedInCtor, which checks that the class is not read before that binding runs.
 */
using RimWorld;
using Verse;

namespace RenlaLix
{
    [DefOf]
    public static class DubDef
    {
        public static NeedDef DBHThirst;

        public static HygieneNeedDef Bladder, Hygiene;

        public static HediffDef DBHDehydration, Washing, HeartArteryBlockage;

        public static JobDef DBHAdministerFluids, DBHDrinkFromBasin, DBHDrinkFromGround, DBHPackWaterBottle;

        public static ThingDef DBH_WaterBottle, FecalSludge, FilthFaeces, FilthUrine, PrimitiveWell;

        public static FleckDef Mote_Sewage, Mote_WashSteam, Fleck_SteamRoom;

        public static RoomRoleDef SaunaRoom;

        public static ThoughtDef ToiletPrivacy, WashPrivacy, openDefecation;

        public static EffecterDef Unblocking, WashingEffect;

        public static SoundDef plunging, shower_Ambience;

        public static DesignationDef RemoveSewageDes, drainOutDes;

        static DubDef()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(DubDef));
        }
    }
}
