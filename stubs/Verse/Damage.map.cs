// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public partial class DamageDef : Def
    {
        public bool harmsHealth = true;
    }

    public partial struct DamageInfo
    {
        public enum SourceCategory { ThingOrUnknown, Collapse }
        public DamageDef defInt;
        public float amountInt, armorPenetrationInt, angleInt;
        public Thing instigatorInt, intendedTargetInt;
        public BodyPartRecord hitPartInt;
        public ThingDef weaponInt;
        public SourceCategory categoryInt;
        public bool instigatorGuilty, spawnFilth;
        public DamageInfo(DamageDef def, float amount, float armorPenetration = 0f, float angle = -1f, Thing instigator = null, BodyPartRecord hitPart = null, ThingDef weapon = null, SourceCategory category = SourceCategory.ThingOrUnknown, Thing intendedTarget = null, bool instigatorGuilty = true, bool spawnFilth = true)
        {
            defInt = def; amountInt = amount; armorPenetrationInt = armorPenetration; angleInt = angle; instigatorInt = instigator; hitPartInt = hitPart;
            weaponInt = weapon; categoryInt = category; intendedTargetInt = intendedTarget; this.instigatorGuilty = instigatorGuilty; this.spawnFilth = spawnFilth;
        }
        public DamageDef Def => defInt;
        public float Amount => amountInt;
        public Thing Instigator => instigatorInt;
        public BodyPartRecord HitPart => hitPartInt;
    }

    public partial class Thing
    {
        public virtual void PreApplyDamage(ref DamageInfo dinfo, out bool absorbed) => absorbed = false;
        public virtual void PostApplyDamage(DamageInfo dinfo, float totalDamageDealt) { }
        public virtual float ApplyDamageToHitPoints(DamageInfo dinfo)
        {
            if (!def.useHitPoints) return 0f;
            float dealt = Math.Min(dinfo.Amount, HitPoints);
            HitPoints -= (int)Math.Ceiling(dealt);
            if (HitPoints <= 0) Destroy(DestroyMode.KillFinalize);
            return dealt;
        }
        /// <summary>
        /// Unlike RimWorld, whose Thing.TakeDamage passes damage through the damage def's
        /// DamageWorker and returns a DamageResult, this stub subtracts hit points directly and
        /// returns nothing.
        /// </summary>
        public void TakeDamage(DamageInfo dinfo)
        {
            if (Destroyed) return;
            PreApplyDamage(ref dinfo, out bool absorbed);
            if (absorbed) return;
            float dealt = ApplyDamageToHitPoints(dinfo);
            PostApplyDamage(dinfo, dealt);
        }
    }

    public partial class Explosion : Thing
    {
        public float radius;
        public DamageDef damType;
        public int damAmount;
        public Thing instigator;
        public float chanceToStartFire;
        public HashSet<Thing> damagedThings = new HashSet<Thing>();
        public void StartExplosion()
        {
            foreach (IntVec3 c in GenRadial.RadialCellsAround(Position, radius, true).Where(c => c.InBounds(Map)).ToList()) AffectCell(c);
        }
        public void AffectCell(IntVec3 c)
        {
            foreach (Thing t in c.GetThingList(Map).ToList()) if (t != instigator && t != this && damagedThings.Add(t)) t.TakeDamage(new DamageInfo(damType, damAmount, 0f, -1f, instigator));
            if (chanceToStartFire > 0f && Rand.Chance(chanceToStartFire)) FireUtility.TryStartFireIn(c, Map, 0.1f);
        }
    }

    public static partial class GenExplosion
    {
        /// <summary>
        /// The sound, armor penetration, weapon, projectile, spawn-thing, neighbor and falloff
        /// arguments are ignored here, and every thing in the radius is hit at once; the game's
        /// explosion uses these arguments.
        /// </summary>
        public static void DoExplosion(IntVec3 center, Map map, float radius, DamageDef damType, Thing instigator, int damAmount = -1, float armorPenetration = -1f, SoundDef explosionSound = null, ThingDef weapon = null, ThingDef projectile = null, Thing intendedTarget = null, ThingDef postExplosionSpawnThingDef = null, float postExplosionSpawnChance = 0f, int postExplosionSpawnThingCount = 1, bool applyDamageToExplosionCellsNeighbors = false, ThingDef preExplosionSpawnThingDef = null, float preExplosionSpawnChance = 0f, int preExplosionSpawnThingCount = 1, float chanceToStartFire = 0f, bool damageFalloff = false)
        {
            // A negative amount becomes a fixed 10 in this stub, where the game falls back to the
            // damage def's default damage.
            var e = new Explosion { positionInt = center, mapIndexOrState = map, radius = radius, damType = damType, damAmount = damAmount < 0 ? 10 : damAmount, instigator = instigator, chanceToStartFire = chanceToStartFire };
            e.StartExplosion();
        }
    }

    public static partial class GenRadial
    {
        public static readonly IntVec3[] RadialPattern = Enumerable.Range(-30, 61).SelectMany(x => Enumerable.Range(-30, 61).Select(z => new IntVec3(x, 0, z))).OrderBy(c => c.LengthHorizontalSquared).ToArray();
        public static int NumCellsInRadius(float radius) => RadialPattern.Count(c => c.LengthHorizontal <= radius);
        public static IEnumerable<IntVec3> RadialCellsAround(IntVec3 center, float radius, bool useCenter) => RadialPattern.Take(NumCellsInRadius(radius)).Skip(useCenter ? 0 : 1).Select(c => center + c);
        public static IEnumerable<IntVec3> RadialCellsAround(IntVec3 center, float minRadius, float maxRadius) => RadialCellsAround(center, maxRadius, true).Where(c => (c - center).LengthHorizontal >= minRadius);
        public static IEnumerable<Thing> RadialDistinctThingsAround(IntVec3 center, Map map, float radius, bool useCenter) =>
            RadialCellsAround(center, radius, useCenter).Where(c => c.InBounds(map)).SelectMany(c => c.GetThingList(map)).Distinct().ToList();
    }

    public static partial class GenPlace
    {
        public static bool TryPlaceThing(Thing thing, IntVec3 center, Map map, ThingPlaceMode mode, Action<Thing, int> placedAction = null, Predicate<IntVec3> nearPlaceValidator = null, Rot4 rot = default) =>
            TryPlaceThing(thing, center, map, mode, out _, placedAction, nearPlaceValidator, rot);
        public static bool TryPlaceThing(Thing thing, IntVec3 center, Map map, ThingPlaceMode mode, out Thing lastResultingThing, Action<Thing, int> placedAction = null, Predicate<IntVec3> nearPlaceValidator = null, Rot4 rot = default)
        {
            lastResultingThing = null;
            IntVec3 spot = center;
            if (mode == ThingPlaceMode.Near && !TryFindPlaceSpotNear(center, map, thing, true, out spot, nearPlaceValidator)) return false;
            int count = thing.stackCount;
            // Merges only when the whole stack fits on one existing stack, otherwise it spawns a
            // new thing; the game's placement can also absorb part of a stack into a pile already
            // there.
            Thing merge = spot.GetThingList(map).FirstOrDefault(t => t.CanStackWith(thing) && t.stackCount + count <= t.def.stackLimit);
            if (merge != null) { merge.stackCount += count; thing.Destroy(); lastResultingThing = merge; }
            else lastResultingThing = GenSpawn.Spawn(thing, spot, map, rot == default ? thing.Rotation : rot);
            placedAction?.Invoke(lastResultingThing, count);
            return true;
        }
        public static bool TryFindPlaceSpotNear(IntVec3 center, Map map, Thing thing, bool allowStacking, out IntVec3 bestSpot, Predicate<IntVec3> extraValidator)
        {
            foreach (IntVec3 c in GenRadial.RadialCellsAround(center, 12f, true))
            {
                if (!c.InBounds(map) || !c.Standable(map) || extraValidator != null && !extraValidator(c)) continue;
                List<Thing> here = c.GetThingList(map);
                if (thing.def.category != ThingCategory.Item || !here.Any(t => t.def.category == ThingCategory.Item && !(allowStacking && t.CanStackWith(thing) && t.stackCount + thing.stackCount <= t.def.stackLimit))) { bestSpot = c; return true; }
            }
            bestSpot = IntVec3.Invalid;
            return false;
        }
    }

    public static partial class GenDrop
    {
        public static bool TryDropSpawn(Thing thing, IntVec3 dropCell, Map map, ThingPlaceMode mode, out Thing resultingThing, Action<Thing, int> placedAction = null, Predicate<IntVec3> nearPlaceValidator = null) =>
            GenPlace.TryPlaceThing(thing, dropCell, map, mode, out resultingThing, placedAction, nearPlaceValidator);
    }

    public static partial class GenSpawn
    {
        public static bool SpawningWipes(BuildableDef newEntDef, BuildableDef oldEntDef) =>
            newEntDef is ThingDef n && oldEntDef is ThingDef o && n.category == ThingCategory.Building && o.category == ThingCategory.Building && n.building?.isEdifice != false && o.building?.isEdifice != false;
    }

    public partial class ThingComp
    {
        public IThingHolder ParentHolder => parent.ParentHolder;
        public virtual string TransformLabel(string label) => label;
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf] public static partial class DamageDefOf { public static DamageDef Blunt, Bomb, Crush, Cut, Deterioration, Extinguish, Scratch, TornadoScratch; }

    public partial class Fire : ThingWithComps
    {
        public float fireSize = 0.1f;
        public override void Tick() { base.Tick(); if (this.IsHashIntervalTick(150)) DoComplexCalcs(); }
        public void DoComplexCalcs()
        {
            fireSize = Math.Min(fireSize + 0.1f, 1.75f);
            // Fire here deals Blunt damage; the game's fire damages things with Flame damage.
            foreach (Thing t in Position.GetThingList(Map).ToList()) if (t != this && t is not Fire) t.TakeDamage(new DamageInfo(DamageDefOf.Blunt, fireSize * 10f));
            Position.PushHeat(Map, fireSize * 160f);
        }
        public override void PreApplyDamage(ref DamageInfo dinfo, out bool absorbed)
        {
            absorbed = true;
            if (dinfo.Def != DamageDefOf.Extinguish) return;
            fireSize -= dinfo.Amount / 100f;
            if (fireSize <= 0.1f) Destroy();
        }
    }

    public static partial class FireUtility
    {
        public static float ChanceToStartFireIn(IntVec3 c, Map map) => c.GetThingList(map).Any(t => t is Fire) ? 0f : c.GetThingList(map).Any(t => t.def.useHitPoints && t.def.category != ThingCategory.Pawn) ? 1f : 0.5f;
        public static bool TryStartFireIn(IntVec3 c, Map map, float fireSize)
        {
            if (ChanceToStartFireIn(c, map) <= 0f) return false;
            ThingDef fireDef = DefDatabase<ThingDef>.GetNamedSilentFail("Fire");
            if (fireDef == null) return false;
            var fire = (Fire)ThingMaker.MakeThing(fireDef);
            fire.fireSize = fireSize;
            GenSpawn.Spawn(fire, c, map);
            return true;
        }
    }

    public partial class FilthProperties
    {
        public int maxThickness = 5;
    }

    public partial class Filth : Thing
    {
        public int thickness = 1;
        public List<string> sources;
        public void ThickenFilth() => thickness = Math.Min(thickness + 1, def.filth?.maxThickness ?? 5);
        public void AddSource(string newSource) { if (newSource != null) (sources ??= new List<string>()).Add(newSource); }
        public override void ExposeData() { base.ExposeData(); Scribe_Values.Look(ref thickness, "thickness", 1); }
    }

    public static partial class FilthMaker
    {
        public static bool TryMakeFilth(IntVec3 c, Map map, ThingDef filthDef, string source = null, int count = 1)
        {
            if (!c.InBounds(map) || !c.Walkable(map)) return false;
            for (int i = 0; i < count; i++)
            {
                if (c.GetThingList(map).OfType<Filth>().FirstOrDefault(f => f.def == filthDef) is Filth old) { old.ThickenFilth(); old.AddSource(source); continue; }
                var filth = (Filth)ThingMaker.MakeThing(filthDef);
                filth.AddSource(source);
                GenSpawn.Spawn(filth, c, map);
            }
            return true;
        }
    }
}

namespace Verse
{
    using RimWorld;

    public partial class ThingDef
    {
        public FilthProperties filth;
    }
}
