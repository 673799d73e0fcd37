/*
 * Holds static references to the defs this code needs: designations, sounds, apparel layers, key
 * bindings, weather, things, pawn kinds, jobs, hediffs and terrain. Because the class carries the
 * DefOf attribute, the game fills each field at load time by matching the field name to a def of
 * the field's type. A field name must therefore equal the def's defName exactly.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex;

[DefOf]
public class DubDef
{
    public static DesignationCategoryDef Blueprints;

    public static SoundDef LargeExplosion;

    public static ApparelLayerDef PressureSuit;

    /// <summary>
    /// One declaration binds several defs; each name is looked up on its own.
    /// </summary>
    public static TimeAssignmentDef Fitness, EVA;

    public static KeyBindingDef FlightControl_Up, FlightControl_Down, FlightControl_Left, FlightControl_Right, Throttle_Up, Throttle_Down, EngineCutOff;

    public static WeatherDef DustStorm, MajorDustStorm;

    public static ThingDef DustDevil;
    public static SoundDef suitAlarm;
    public static ThingDef ShipA;

    public static PawnKindDef Commander, Colonist, Civilian;

    public static ThingDef RationPack;

    public static ThingDef ResourcePod;

    public static JobDef TakeFromContainer, LoadPasteToSuit, CleanEquipment;

    public static DesignationDef DigSand, RemoveFromStorage;

    public static ThingDef Mote_JetWash, Mote_FireGlowRocket, Mote_SmokeRocket;

    public static ThingDef ShipLand;

    public static SoundDef rocketEngineLand;

    public static ShipEventDef EntryPhase, EntryAbort;

    public static ThingDef SewageProcessing;
    public static ThingDef Moxie;

    public static ThingDef airOutlet;

    public static ThingDef SolarGenerator;

    public static ThingDef FloodLight;

    public static ThingDef Airlock, Autodoor;

    public static ThingDef Door;

    public static ThingDef Treadmill;

    public static ThingDef Apparel_EVAsuit;

    public static ThingDef Aluminium;

    public static ThingDef SuitStation;

    public static ThingDef SandBag;
    public static ThingDef IceSandBag;

    public static ThingDef MIWEX;

    public static HediffDef o2saturation, co2Saturation, Decompression, muscleAtrophe;

    public static TerrainDef IcyRegolith, Regolith;

    /// <summary>
    /// Reading a field before the game has bound these defs triggers a warning from this call.
    /// Other code should touch DubDef only once defs are loaded.
    /// </summary>
    static DubDef()
    {
        DefOfHelper.EnsureInitializedInCtor(typeof(DubDef));
    }
}
