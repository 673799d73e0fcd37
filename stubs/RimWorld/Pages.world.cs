// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public abstract partial class Page : Window
    {
        public static readonly Vector2 BottomButSize = new Vector2(150f, 38f);
        public Page prev, next;
        public Action nextAct;
        public virtual string PageTitle => null;
        public void DrawPageTitle(Rect rect) => Widgets.Label(new Rect(rect.x, rect.y, rect.width, 45f), PageTitle);
        /// <summary>
        /// doNextOnKeypress is ignored in this stub, so only a click on the Next button advances.
        /// In RimWorld the Accept key also triggers Next when that flag is set.
        /// </summary>
        public void DoBottomButtons(Rect rect, string nextLabel = null, string midLabel = null, Action midAct = null, bool showNext = true, bool doNextOnKeypress = true)
        {
            float y = rect.yMax - BottomButSize.y;
            if (Widgets.ButtonText(new Rect(rect.x, y, BottomButSize.x, BottomButSize.y), "Back".Translate()) && CanDoBack()) DoBack();
            if (midLabel != null && Widgets.ButtonText(new Rect(rect.center.x - BottomButSize.x / 2f, y, BottomButSize.x, BottomButSize.y), midLabel)) midAct?.Invoke();
            if (showNext && Widgets.ButtonText(new Rect(rect.xMax - BottomButSize.x, y, BottomButSize.x, BottomButSize.y), nextLabel ?? "Next".Translate()) && CanDoNext()) DoNext();
        }
        public virtual bool CanDoNext() => true;
        public virtual bool CanDoBack() => true;
        public virtual void DoNext()
        {
            if (next != null) Find.WindowStack.Add(next);
            nextAct?.Invoke();
            Close();
        }
        public virtual void DoBack()
        {
            if (prev != null) Find.WindowStack.Add(prev);
            Close();
        }
    }

    public partial class Page_ConfigureStartingPawns : Page
    {
        public int SkillsPerColumn = -1;
        public override string PageTitle => "CreateCharacters".Translate();
        public override void DoWindowContents(Rect rect)
        {
            DrawPageTitle(rect);
            DrawSkillSummaries(new Rect(rect.x, rect.y + 45f, rect.width, rect.height - 45f - BottomButSize.y));
            DoBottomButtons(rect, "Start".Translate());
        }
        public void DrawSkillSummaries(Rect rect)
        {
            float y = rect.y;
            foreach (SkillDef sd in DefDatabase<SkillDef>.AllDefs)
                if (FindBestSkillOwner(sd) is Pawn p) Widgets.Label(new Rect(rect.x, (y += 24f) - 24f, rect.width, 24f), sd.LabelCap + ": " + p.LabelCap);
        }
        public Pawn FindBestSkillOwner(SkillDef skill) =>
            Find.GameInitData.startingAndOptionalPawns.Take(Find.GameInitData.startingPawnCount).OrderByDescending(p => p.skills?.GetSkill(skill)?.Level ?? 0).FirstOrDefault();
    }

    public static partial class PageUtility
    {
        public static Page StitchedPages(IEnumerable<Page> pages)
        {
            List<Page> list = pages.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].prev = i > 0 ? list[i - 1] : null;
                list[i].next = i < list.Count - 1 ? list[i + 1] : null;
            }
            return list.FirstOrDefault();
        }
        /// <summary>
        /// Builds the settlement, fills in missing starting pawns and generates the map at once on
        /// the calling thread. RimWorld instead queues the game start as a long event.
        /// </summary>
        public static void InitGameStart()
        {
            GameInitData init = Find.GameInitData;
            Current.ProgramState = ProgramState.MapInitializing;
            if (init.startingTile < 0) init.startingTile = TileFinder.RandomStartingTile();
            var home = new Settlement { def = DefDatabase<WorldObjectDef>.GetNamedSilentFail("Settlement"), Tile = init.startingTile };
            home.SetFaction(Faction.OfPlayer);
            Find.WorldObjects.Add(home);
            while (init.startingAndOptionalPawns.Count < init.startingPawnCount) init.startingAndOptionalPawns.Add(StartingPawnUtility.NewGeneratedStartingPawn());
            Current.Game.CurrentMap = MapGenerator.GenerateMap(new IntVec3(init.mapSize, 1, init.mapSize), home);
            Current.ProgramState = ProgramState.Playing;
        }
    }

    public static partial class StartingPawnUtility
    {
        public static Pawn NewGeneratedStartingPawn() =>
            PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.AllDefs.First(k => k.defaultFactionType == Faction.OfPlayer.def), Faction.OfPlayer);
    }

    public static partial class TutorSystem
    {
        public static void Notify_Event(string eventTag) { }
    }

    public enum OpportunityType { GoodToKnow, Important, Critical }
    public partial class ConceptDef : Def { }
    [DefOf] public static partial class ConceptDefOf { public static ConceptDef WorldCameraMovement; }

    public static partial class LessonAutoActivator
    {
        public static void TeachOpportunity(ConceptDef conc, OpportunityType opp) { }
    }
}

namespace Verse
{
    public static partial class LongEventHandler
    {
        /// <summary>
        /// Runs the action immediately on the calling thread and ignores textKey, doAsynchronously
        /// and exceptionHandler. RimWorld instead queues it to run behind a loading screen.
        /// </summary>
        public static void QueueLongEvent(Action action, string textKey, bool doAsynchronously, Action<Exception> exceptionHandler) => action();
        public static void ExecuteWhenFinished(Action action) => action();
    }
}

namespace Verse.Profile
{
    public static partial class MemoryUtility
    {
        public static void UnloadUnusedUnityAssets() { }
    }
}
