// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public enum AlertPriority { Medium, High, Critical }

    public partial struct AlertReport
    {
        public bool active;
        public List<TargetInfo> culprits;
        public static AlertReport CulpritIs(TargetInfo culp) => new AlertReport { active = culp.IsValid, culprits = new List<TargetInfo> { culp } };
        public static implicit operator AlertReport(bool b) => new AlertReport { active = b };
    }

    public abstract partial class Alert
    {
        public string defaultLabel, defaultExplanation;
        public AlertPriority defaultPriority;
        public virtual AlertPriority Priority => defaultPriority;
        public abstract AlertReport GetReport();
        public virtual string GetLabel() => defaultLabel;
        public virtual TaggedString GetExplanation() => defaultExplanation;
        public bool Active => GetReport().active;
    }

    public interface IIncidentTarget { }

    public partial class IncidentParms
    {
        public IIncidentTarget target;
        public float points = -1f;
        public bool forced;
    }

    public partial class IncidentCategoryDef : Def { }

    public partial class IncidentDef : Def
    {
        public Type workerClass;
        public IncidentCategoryDef category;
        public float baseChance;
        public string letterLabel, letterText;
        public LetterDef letterDef;
        public GameConditionDef gameCondition;
        public FloatRange durationDays;
        public IncidentWorker workerInt;
        public IncidentWorker Worker => workerInt ??= CreateWorker();
        IncidentWorker CreateWorker() { var w = (IncidentWorker)Activator.CreateInstance(workerClass); w.def = this; return w; }
    }

    public partial class IncidentWorker
    {
        public IncidentDef def;
        /// <summary>
        /// Calls CanFireNowSub directly here, so parms.forced is never read and none of RimWorld's
        /// general checks on the incident run first.
        /// </summary>
        public bool CanFireNow(IncidentParms parms) => CanFireNowSub(parms);
        public virtual bool CanFireNowSub(IncidentParms parms) => true;
        public bool TryExecute(IncidentParms parms) => CanFireNow(parms) && TryExecuteWorker(parms);
        public virtual bool TryExecuteWorker(IncidentParms parms) => false;
        public void SendStandardLetter(IncidentParms parms, LookTargets lookTargets, params NamedArgument[] textArgs) =>
            Find.LetterStack.ReceiveLetter(def.letterLabel ?? def.label, (def.letterText ?? def.description ?? "").Translate(textArgs), def.letterDef ?? LetterDefOf.NegativeEvent, lookTargets);
    }

    public partial class IncidentWorker_MakeGameCondition : IncidentWorker
    {
        /// <summary>
        /// durationDays is in days and becomes ticks at 60000 a day, so 1.5 days gives 90000 ticks.
        /// Unlike RimWorld, no letter is sent after the condition is registered.
        /// </summary>
        public override bool TryExecuteWorker(IncidentParms parms)
        {
            ((Map)parms.target).GameConditionManager.RegisterCondition(GameConditionMaker.MakeCondition(def.gameCondition, (int)(def.durationDays.RandomInRange * 60000f)));
            return true;
        }
    }

    public partial class LetterDef : Def { }

    [DefOf] public static partial class LetterDefOf { public static LetterDef Death, NegativeEvent, PositiveEvent, ThreatBig, ThreatSmall; }

    public partial class Letter
    {
        public LetterDef def;
        public TaggedString label, text;
        public LookTargets lookTargets;
        public Faction relatedFaction;
    }

    public partial class LetterStack
    {
        public List<Letter> letters = new List<Letter>();
        public List<Letter> LettersListForReading => letters;
        public void ReceiveLetter(Letter let, string debugInfo = null) => letters.Add(let);
        /// <summary>
        /// Only builds a Letter and appends it here. The quest, hyperlinkThingDefs and debugInfo
        /// arguments are dropped. RimWorld also plays the letter's sound and shows it.
        /// </summary>
        public void ReceiveLetter(TaggedString label, TaggedString text, LetterDef textLetterDef, LookTargets lookTargets = null, Faction relatedFaction = null, object quest = null, List<ThingDef> hyperlinkThingDefs = null, string debugInfo = null) =>
            ReceiveLetter(new Letter { def = textLetterDef, label = label, text = text, lookTargets = lookTargets, relatedFaction = relatedFaction });
    }

    public partial class MessageTypeDef : Def { }

    [DefOf] public static partial class MessageTypeDefOf { public static MessageTypeDef NegativeEvent, PositiveEvent, RejectInput; }
}

namespace Verse
{
    using RimWorld;

    public partial class Map : IIncidentTarget { }

    public partial class Message
    {
        public string text;
        public MessageTypeDef def;
        public LookTargets lookTargets;
        public bool historical;
    }

    public static partial class Messages
    {
        public static List<Message> liveMessages = new List<Message>();
        public static void Message(string text, MessageTypeDef def, bool historical = true) => Message(text, null, def, historical);
        /// <summary>
        /// Only queues the message in liveMessages here. The historical flag is stored, but nothing
        /// archives the message as RimWorld does.
        /// </summary>
        public static void Message(string text, LookTargets lookTargets, MessageTypeDef def, bool historical = true) =>
            liveMessages.Add(new Message { text = text, def = def, lookTargets = lookTargets, historical = historical });
    }

    public partial class LookTargets
    {
        public List<TargetInfo> targets = new List<TargetInfo>();
        public LookTargets(IEnumerable<Thing> things) { targets.AddRange(things.Select(t => new TargetInfo(t))); }
        public LookTargets(IntVec3 c, Map map) { targets.Add(new TargetInfo(c, map)); }
        public LookTargets(TargetInfo target) { targets.Add(target); }
        public bool Any => targets.Count > 0;
        public static implicit operator LookTargets(Thing t) => new LookTargets(new TargetInfo(t));
        public static implicit operator LookTargets(TargetInfo t) => new LookTargets(t);
    }

    public static partial class Find
    {
        public static LetterStack LetterStack => Current.Game.letterStack;
    }

    public partial class Game
    {
        public LetterStack letterStack = new LetterStack();
    }
}

namespace RimWorld
{
    using Verse;

    public partial class GameConditionDef : Def
    {
        public Type conditionClass = typeof(GameCondition);
        public static GameConditionDef Named(string defName) => DefDatabase<GameConditionDef>.GetNamed(defName);
    }

    public partial class GameCondition : IExposable
    {
        public GameConditionDef def;
        public GameConditionManager gameConditionManager;
        public int startTick, duration = -1;
        public bool permanent;
        public bool Permanent { get => permanent; set => permanent = value; }
        public int TicksPassed => Find.TickManager.TicksGame - startTick;
        public int TicksLeft => Permanent ? int.MaxValue : duration - TicksPassed;
        public bool Expired => !Permanent && TicksPassed > duration;
        public virtual void GameConditionTick() { }
        public virtual void End() => gameConditionManager.activeConditions.Remove(this);
        public virtual float SkyTargetLerpFactor(Map map) => 0f;
        public virtual SkyTarget? SkyTarget(Map map) => null;
        public virtual void ExposeData() { Scribe_Defs.Look(ref def, "def"); Scribe_Values.Look(ref startTick, "startTick"); Scribe_Values.Look(ref duration, "duration"); Scribe_Values.Look(ref permanent, "permanent"); }
    }

    public partial class GameCondition_ToxicFallout : GameCondition { }

    public partial class GameConditionManager
    {
        public Map ownerMap;
        public List<GameCondition> activeConditions = new List<GameCondition>();
        public GameConditionManager(Map map) { ownerMap = map; }
        public List<GameCondition> ActiveConditions => activeConditions;
        public void RegisterCondition(GameCondition cond) { cond.gameConditionManager = this; cond.startTick = Find.TickManager.TicksGame; activeConditions.Add(cond); }
        public bool ConditionIsActive(GameConditionDef def) => activeConditions.Any(c => c.def == def);
        public void GameConditionManagerTick()
        {
            foreach (GameCondition c in activeConditions.ToList()) { c.GameConditionTick(); if (c.Expired) c.End(); }
        }
    }

    public static partial class GameConditionMaker
    {
        public static GameCondition MakeCondition(GameConditionDef def, int duration = -1) { var c = (GameCondition)Activator.CreateInstance(def.conditionClass); c.def = def; c.duration = duration; return c; }
        public static GameCondition MakeConditionPermanent(GameConditionDef def) { GameCondition c = MakeCondition(def); c.Permanent = true; return c; }
    }

    public static partial class GameConditionUtility
    {
        public static float LerpInOutValue(GameCondition gameCondition, float lerpTime, float lerpTarget = 1f) =>
            gameCondition.Permanent ? Math.Min(1f, gameCondition.TicksPassed / lerpTime) * lerpTarget : Math.Min(1f, Math.Min(gameCondition.TicksPassed, gameCondition.TicksLeft) / lerpTime) * lerpTarget;
    }
}
