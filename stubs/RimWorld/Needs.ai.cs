// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public abstract partial class Need
    {
        public List<float> threshPercents;
        public virtual bool IsFrozen => pawn.Dead;
        public virtual int GUIChangeArrow => 0;
        public virtual float MinLevel => 0f;
        public string LabelCap => def.LabelCap;
        /// <summary>
        /// Draws nothing in this stub, unlike the game, which draws the need's bar, its threshold
        /// markers and its change arrows.
        /// </summary>
        public virtual void DrawOnGUI(Rect rect, int maxThresholdMarkers = int.MaxValue, float customMargin = -1f, bool drawArrows = true, bool doTooltip = true, Rect? rectForTooltip = null, bool drawLabel = true) { }
    }

    public partial class Pawn_NeedsTracker
    {
        public Need_Food food => TryGetNeed<Need_Food>();
        public Need_Rest rest => TryGetNeed<Need_Rest>();
        public Need_Joy joy => TryGetNeed<Need_Joy>();
        public Need_Mood mood => TryGetNeed<Need_Mood>();
    }

    public abstract partial class Need_Seeker : Need
    {
        public Need_Seeker(Pawn pawn) : base(pawn) { }
        public virtual float CurInstantLevel => 0.5f;
        public override int GUIChangeArrow => CurInstantLevel > CurLevel ? 1 : CurInstantLevel < CurLevel ? -1 : 0;
        public override void NeedInterval()
        {
            if (IsFrozen) return;
            float target = CurInstantLevel;
            CurLevel = target > CurLevel ? Mathf.Min(CurLevel + def.seekerRisePerHour * 0.06f, target) : Mathf.Max(CurLevel - def.seekerFallPerHour * 0.06f, target);
        }
    }

    public partial class NeedDef
    {
        public float seekerRisePerHour, seekerFallPerHour;
        public Intelligence minIntelligence;
        public bool major, showForCaravanMembers;
    }

    public enum HungerCategory : byte { Fed, Hungry, UrgentlyHungry, Starving }

    public partial class Need_Food : Need
    {
        public Need_Food(Pawn pawn) : base(pawn) { }
        public override float MaxLevel => pawn.BodySize;
        public float NutritionWanted => MaxLevel - CurLevel;
        public bool Starving => CurLevel <= 0f;
        public HungerCategory CurCategory => CurLevelPercentage <= 0f ? HungerCategory.Starving : CurLevelPercentage < 0.125f ? HungerCategory.UrgentlyHungry : CurLevelPercentage < 0.3f ? HungerCategory.Hungry : HungerCategory.Fed;
        public float MalnutritionSeverityPerInterval => 0.0011333333f * 150f / 60f;
        public override void NeedInterval()
        {
            if (IsFrozen) return;
            CurLevel -= def.fallPerDay / 60000f * 150f;
            if (Starving) HealthUtility.AdjustSeverity(pawn, DefDatabase<HediffDef>.GetNamedSilentFail("Malnutrition"), MalnutritionSeverityPerInterval);
        }
    }

    public partial class Need_Rest : Need
    {
        public int lastRestTick = -999;
        public float lastRestEffectiveness = 1f;
        public Need_Rest(Pawn pawn) : base(pawn) { }
        public RestCategory CurCategory => CurLevel < 0.01f ? RestCategory.Exhausted : CurLevel < 0.14f ? RestCategory.VeryTired : CurLevel < 0.28f ? RestCategory.Tired : RestCategory.Rested;
        public bool Resting => Find.TickManager.TicksGame < lastRestTick + 2;
        public void TickResting(float restEffectiveness)
        {
            lastRestTick = Find.TickManager.TicksGame;
            lastRestEffectiveness = restEffectiveness;
        }
        public override void NeedInterval()
        {
            if (IsFrozen) return;
            CurLevel += Resting ? 0.005714286f * lastRestEffectiveness * 150f / 60f : -def.fallPerDay / 60000f * 150f;
        }
    }

    public partial class Need_Joy : Need
    {
        public Need_Joy(Pawn pawn) : base(pawn) { }
        public int lastGainTick = -999;
        public bool GainingJoy => Find.TickManager.TicksGame < lastGainTick + 10;
        /// <summary>
        /// The joy kind is ignored here. The game scales each gain by the pawn's tolerance for that
        /// kind of joy.
        /// </summary>
        public void GainJoy(float amount, JoyKindDef joyKind)
        {
            if (amount <= 0f) return;
            CurLevel += amount;
            lastGainTick = Find.TickManager.TicksGame;
        }
        public override void NeedInterval()
        {
            if (!IsFrozen && !GainingJoy) CurLevel -= def.fallPerDay / 60000f * 150f;
        }
    }

    public partial class Need_Outdoors : Need
    {
        public Need_Outdoors(Pawn pawn) : base(pawn) { }
        public override void NeedInterval()
        {
            if (IsFrozen || !pawn.Spawned) return;
            RoofDef roof = pawn.Position.GetRoof(pawn.Map);
            bool outdoors = pawn.Position.UsesOutdoorTemperature(pawn.Map);
            CurLevel += roof == null && outdoors ? 0.008f : roof == null ? 0.002f : -0.0025f;
        }
    }

    public partial class Need_Mood : Need_Seeker
    {
        public ThoughtHandler thoughts;
        public Need_Mood(Pawn pawn) : base(pawn) { thoughts = new ThoughtHandler(pawn); }
        public override float CurInstantLevel => Mathf.Clamp01(def.baseLevel + thoughts.TotalMoodOffset() / 100f);
        public string GetTipString() => def.LabelCap + ": " + CurLevelPercentage.ToStringPercent();
        public override void NeedInterval()
        {
            thoughts.memories.MemoryInterval();
            base.NeedInterval();
        }
    }

    public partial class ThoughtStage
    {
        public string label;
        public float baseMoodEffect;
    }

    public partial class ThoughtDef : Def
    {
        public Type thoughtClass = typeof(Thought_Memory);
        public Type workerClass;
        public List<ThoughtStage> stages = new List<ThoughtStage>();
        public float durationDays = 1f;
        public int stackLimit = 1;
        public ThoughtWorker workerInt;
        public int DurationTicks => (int)(durationDays * 60000f);
        public ThoughtWorker Worker => workerInt ??= MakeWorker();
        ThoughtWorker MakeWorker()
        {
            if (workerClass == null) return null;
            var w = (ThoughtWorker)Activator.CreateInstance(workerClass);
            w.def = this;
            return w;
        }
        public static ThoughtDef Named(string defName) => DefDatabase<ThoughtDef>.GetNamed(defName);
    }

    public partial struct ThoughtState
    {
        public int stageIndex;
        public bool Active => stageIndex >= 0;
        public int StageIndex => stageIndex;
        public static ThoughtState Inactive => new ThoughtState { stageIndex = -1 };
        public static ThoughtState ActiveAtStage(int stageIndex) => new ThoughtState { stageIndex = stageIndex };
        public static implicit operator ThoughtState(bool value) => value ? ActiveAtStage(0) : Inactive;
    }

    public abstract partial class ThoughtWorker
    {
        public ThoughtDef def;
        public ThoughtState CurrentState(Pawn p) => CurrentStateInternal(p);
        public abstract ThoughtState CurrentStateInternal(Pawn p);
    }

    public abstract partial class Thought
    {
        public ThoughtDef def;
        public Pawn pawn;
        public virtual int CurStageIndex => 0;
        public ThoughtStage CurStage => def.stages.Count == 0 ? null : def.stages[Mathf.Clamp(CurStageIndex, 0, def.stages.Count - 1)];
        public virtual string LabelCap => (CurStage?.label ?? def.label).CapitalizeFirst();
        public virtual float MoodOffset() => CurStage?.baseMoodEffect ?? 0f;
        public bool GroupsWith(Thought other) => def == other.def;
        public virtual bool VisibleInNeedsTab => MoodOffset() != 0f;
    }

    public partial class Thought_Memory : Thought, IExposable
    {
        public int age;
        public int forcedStage;
        public override int CurStageIndex => forcedStage;
        public bool ShouldDiscard => age > def.DurationTicks;
        /// <summary>
        /// Only the def and the age are saved, so a forced stage is lost on load. The game's memory
        /// also saves its forced stage.
        /// </summary>
        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref age, "age");
        }
    }

    public partial class Thought_Situational : Thought
    {
        public int curStageIndex = -1;
        public override int CurStageIndex => curStageIndex;
    }

    public partial class MemoryThoughtHandler
    {
        public Pawn pawn;
        public List<Thought_Memory> memories = new List<Thought_Memory>();
        public MemoryThoughtHandler(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// The other pawn is ignored, so the memory never records who caused it. The game's handler
        /// attaches that pawn to the memory.
        /// </summary>
        public void TryGainMemory(ThoughtDef def, Pawn otherPawn = null)
        {
            if (def == null) return;
            var m = (Thought_Memory)Activator.CreateInstance(def.thoughtClass);
            m.def = def;
            m.pawn = pawn;
            TryGainMemory(m);
        }
        public void TryGainMemory(Thought_Memory newThought)
        {
            List<Thought_Memory> same = memories.Where(m => m.def == newThought.def).ToList();
            if (same.Count >= newThought.def.stackLimit) memories.Remove(same.OrderByDescending(m => m.age).First());
            newThought.pawn = pawn;
            memories.Add(newThought);
        }
        public void MemoryInterval()
        {
            foreach (Thought_Memory m in memories) m.age += 150;
            memories.RemoveAll(m => m.ShouldDiscard);
        }
    }

    public partial class SituationalThoughtHandler
    {
        public Pawn pawn;
        public SituationalThoughtHandler(Pawn pawn) { this.pawn = pawn; }
        public IEnumerable<Thought_Situational> ActiveThoughts()
        {
            foreach (ThoughtDef d in DefDatabase<ThoughtDef>.AllDefs)
            {
                if (d.Worker == null) continue;
                ThoughtState s = d.Worker.CurrentState(pawn);
                if (s.Active) yield return new Thought_Situational { def = d, pawn = pawn, curStageIndex = s.StageIndex };
            }
        }
    }

    public partial class ThoughtHandler
    {
        public Pawn pawn;
        public MemoryThoughtHandler memories;
        public SituationalThoughtHandler situational;
        public ThoughtHandler(Pawn pawn) { this.pawn = pawn; memories = new MemoryThoughtHandler(pawn); situational = new SituationalThoughtHandler(pawn); }
        IEnumerable<Thought> All => memories.memories.Cast<Thought>().Concat(situational.ActiveThoughts());
        public void GetDistinctMoodThoughtGroups(List<Thought> outThoughts)
        {
            outThoughts.Clear();
            foreach (Thought t in All) if (!outThoughts.Any(o => o.GroupsWith(t))) outThoughts.Add(t);
        }
        public void GetMoodThoughts(Thought group, List<Thought> outThoughts)
        {
            outThoughts.Clear();
            outThoughts.AddRange(All.Where(t => t.GroupsWith(group)));
        }
        public float MoodOffsetOfGroup(Thought group) => All.Where(t => t.GroupsWith(group)).Sum(t => t.MoodOffset());
        /// <summary>
        /// The offsets of all thoughts are summed as they stand. The game shrinks the effect of
        /// stacked thoughts in one group by the def's stacking multiplier.
        /// </summary>
        public float TotalMoodOffset() => All.Sum(t => t.MoodOffset());
    }
}
