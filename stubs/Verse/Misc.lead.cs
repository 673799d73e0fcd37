// Stand-in for the game host (Verse): only what this program calls.
using System.Collections.Generic;
using System.Linq;
using Verse.AI;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public static partial class GenMath
    {
        public static int RoundRandom(this float f) => (int)f + (Rand.Value < f - (int)f ? 1 : 0);
    }

    public static partial class Gen
    {
        public static Vector3 RandomHorizontalVector(float max) => new Vector3(Rand.Range(-max, max), 0f, Rand.Range(-max, max));
    }

    public partial class SongDef : Def { }

    public partial class Hediff
    {
        public bool tended;
    }

    public abstract partial class Designator
    {
        public bool CheckCanInteract() => true;
    }

    public static partial class Find
    {
        public static StoryWatcher StoryWatcher => Current.Game.storyWatcher ??= new StoryWatcher();
    }

    public partial class Game
    {
        public StoryWatcher storyWatcher;
    }

    public static partial class DefDatabase<T> where T : Def
    {
        public static void Remove(T def) { defsList.Remove(def); defsByName.Remove(def.defName); }
    }

    [DefOf] public static partial class RecordDefOf { public static RecordDef MessesCleaned, PrisonersChatted, ResearchPointsResearched; }

    public static partial class SocialProperness
    {
        public static bool IsSociallyProper(this Thing t, Pawn p) => p.IsPrisoner || t.Spawned && t.Position.GetRoom(t.Map)?.isPrisonCell != true;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class TaleDef : Def { }

    public partial class JobDriver_TendPatient : JobDriver
    {
        public Pawn Deliveree => job.targetA.Thing as Pawn ?? pawn;
        /// <summary>
        /// Always reports success in this stub without reserving anything, unlike the game's
        /// driver, which reserves the patient before any toil runs.
        /// </summary>
        public override bool TryMakePreToilReservations(bool errorOnFailed) => true;
        public override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.OnCell);
            Toil tend = Toils_General.Wait(600);
            tend.AddFinishAction(() =>
            {
                foreach (Hediff h in Deliveree.health.hediffSet.hediffs.Where(h => h.Visible)) h.tended = true;
                (job.targetB.Thing as Medicine)?.SplitOff(1).Destroy();
            });
            yield return tend;
        }
    }

    [DefOf] public static partial class TaleDefOf { public static TaleDef Vomited; }

    public static partial class TaleRecorder
    {
        public static List<(TaleDef, object[])> tales = new List<(TaleDef, object[])>();
        /// <summary>
        /// Only appends the def and arguments to the static list; the game builds a tale and hands
        /// it to the tale manager instead.
        /// </summary>
        public static void RecordTale(TaleDef def, params object[] args) => tales.Add((def, args));
    }

    public partial class StoryWatcher
    {
        public PlayRecords statsRecord = new PlayRecords();
    }

    public partial class PlayRecords
    {
        public int colonistsLaunched;
    }

    public partial class Faction
    {
        public bool MachinesLike(Pawn p) => p.Faction == this;
    }
}
