// Stand-in for the game host (Verse.Sound): only what this program calls. Sounds play nothing.
using Verse;

namespace Verse
{
    public partial class SoundDef : Def
    {
        public static SoundDef Named(string defName) => DefDatabase<SoundDef>.GetNamed(defName);
    }

    [RimWorld.DefOf]
    public static partial class SoundDefOf
    {
        public static SoundDef Click, Designate_DragAreaAdd, Designate_DragStandard, Designate_DragStandard_Changed, Designate_PlanAdd, Designate_PlanRemove, Designate_SmoothSurface, FlickSwitch, Interact_CleanFilth, TabClose, Tick_High, Tick_Low, Tick_Tiny, Vomit;
    }

    public partial class ThingDef
    {
        public SoundDef soundPickup;
    }
}

namespace Verse.Sound
{
    public enum MaintenanceType { None, PerTick, PerFrame }

    public partial struct SoundInfo
    {
        public MaintenanceType Maintenance;
        public static SoundInfo InMap(TargetInfo maker, MaintenanceType maint = MaintenanceType.None) => new SoundInfo { Maintenance = maint };
        /// <summary>
        /// Both conversions drop the source here, unlike the game, where the info keeps the maker
        /// so the sound is placed at it.
        /// </summary>
        public static implicit operator SoundInfo(TargetInfo source) => new SoundInfo();
        public static implicit operator SoundInfo(Thing sourceThing) => new SoundInfo();
    }

    public partial class Sustainer
    {
        public SoundDef def;
        public SoundInfo info;
        public void Maintain() { }
        public void End() { }
    }

    public static partial class SoundStarter
    {
        public static void PlayOneShot(this SoundDef soundDef, SoundInfo info) { }
        public static void PlayOneShotOnCamera(this SoundDef soundDef, Map onlyThisMap = null) { }
        public static Sustainer TrySpawnSustainer(this SoundDef soundDef, SoundInfo info) => new Sustainer { def = soundDef, info = info };
    }
}
