// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace Verse
{
    public partial class StatModifier
    {
        public RimWorld.StatDef stat;
        public float value;
    }
}

namespace RimWorld
{
    [DefOf]
    public static partial class StatDefOf
    {
        public static StatDef BedRestEffectiveness, ConstructionSpeed, Mass, MaxHitPoints, ResearchSpeed, ResearchSpeedFactor, ToxicSensitivity;
    }

    public partial class StatDef : Def
    {
        public float defaultBaseValue = 1f;
        public Type workerClass = typeof(StatWorker);
        public List<StatPart> parts = new List<StatPart>();
        public StatWorker workerInt;
        public StatWorker Worker => workerInt ??= MakeWorker();
        StatWorker MakeWorker() { var w = (StatWorker)Activator.CreateInstance(workerClass); w.stat = this; return w; }
        public override void ResolveReferences()
        {
            base.ResolveReferences();
            foreach (StatPart p in parts) p.parentStat = this;
        }
    }

    public partial struct StatRequest
    {
        public Thing thingInt;
        public BuildableDef defInt;
        public ThingDef stuffDefInt;
        public Thing Thing => thingInt;
        public BuildableDef Def => defInt;
        public bool HasThing => thingInt != null;
        public static StatRequest For(Thing thing) => new StatRequest { thingInt = thing, defInt = thing.def };
        public static StatRequest For(BuildableDef def, ThingDef stuffDef) => new StatRequest { defInt = def, stuffDefInt = stuffDef };
    }

    public partial class StatWorker
    {
        public StatDef stat;
        public virtual float GetValueUnfinalized(StatRequest req, bool applyPostProcess = true)
        {
            // The base value here comes only from the def's statBases, or the stat default, and
            // stuff is ignored. RimWorld's worker also adds stuff, equipment and health offsets
            // and factors.
            StatModifier m = req.Def?.statBases?.FirstOrDefault(s => s.stat == stat);
            return m?.value ?? stat.defaultBaseValue;
        }
        /// <summary>
        /// This stub only runs the stat parts over the base value. RimWorld also finalizes the
        /// value with post-processing, rounding and min/max clamping, so applyPostProcess has no
        /// effect here.
        /// </summary>
        public float GetValue(StatRequest req, bool applyPostProcess = true)
        {
            float val = GetValueUnfinalized(req, applyPostProcess);
            foreach (StatPart p in stat.parts) p.TransformValue(req, ref val);
            return val;
        }
    }

    public abstract partial class StatPart
    {
        public StatDef parentStat;
        public abstract void TransformValue(StatRequest req, ref float val);
        public abstract string ExplanationPart(StatRequest req);
    }

    public partial class StatPart_Glow : StatPart
    {
        public float factorDark = 0.8f;
        public override void TransformValue(StatRequest req, ref float val)
        {
            if (req.HasThing && req.Thing.Spawned) val *= UnityEngine.Mathf.Lerp(factorDark, 1f, GlowLevel(req.Thing));
        }
        public override string ExplanationPart(StatRequest req) => req.HasThing && req.Thing.Spawned ? "Light: " + GlowLevel(req.Thing).ToStringPercent() : null;
        public float GlowLevel(Thing t) => t.Map.glowGrid.GameGlowAt(t.Position);
    }

    public static partial class StatExtension
    {
        public static float GetStatValue(this Thing thing, StatDef stat, bool applyPostProcess = true, int cacheStaleAfterTicks = -1) => stat.Worker.GetValue(StatRequest.For(thing), applyPostProcess);
        public static float GetStatValueAbstract(this BuildableDef def, StatDef stat, ThingDef stuff = null) => stat.Worker.GetValue(StatRequest.For(def, stuff));
    }

    public static partial class StatUtility
    {
        public static bool StatListContains(this List<StatModifier> modList, StatDef stat) => modList != null && modList.Any(m => m.stat == stat);
    }
}
