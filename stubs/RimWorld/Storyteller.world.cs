// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public partial class StorytellerDef : Def { }

    public partial class DifficultyDef : Def
    {
        public float researchSpeedFactor = 1f;
    }

    [DefOf] public static partial class StorytellerDefOf { public static StorytellerDef Cassandra; }
    [DefOf] public static partial class DifficultyDefOf { public static DifficultyDef Rough; }

    public partial class Difficulty
    {
        public float researchSpeedFactor = 1f;
        public Difficulty() { }
        public Difficulty(DifficultyDef src) { researchSpeedFactor = src?.researchSpeedFactor ?? 1f; }
    }

    public partial class Storyteller
    {
        public StorytellerDef def;
        public DifficultyDef difficultyDef;
        public Difficulty difficulty = new Difficulty();
        public Storyteller() { }
        public Storyteller(StorytellerDef def, DifficultyDef difficultyDef) { this.def = def; this.difficultyDef = difficultyDef; difficulty = new Difficulty(difficultyDef); }
    }

    public static partial class GenDate
    {
        public const int TicksPerHour = 2500, TicksPerDay = 60000;
        public static int DaysPassed => Find.TickManager.TicksGame / TicksPerDay;
        public static string ToStringTicksToPeriod(this int numTicks) => numTicks >= TicksPerDay ? (numTicks / (float)TicksPerDay).ToString("0.#") + " days" : (numTicks / (float)TicksPerHour).ToString("0.#") + " hours";
        public static float HourFloat(long absTicks, float longitude) => (absTicks + (long)(longitude / 360f * TicksPerDay) % TicksPerDay + TicksPerDay) % TicksPerDay / (float)TicksPerHour;
    }

    public static partial class DateReadout
    {
        public static void DateOnGUI(Rect dateRect) => Widgets.Label(dateRect, "Day " + (GenDate.DaysPassed + 1) + ", " + GenDate.HourFloat(Find.TickManager.TicksAbs, 0f).ToString("F0") + "h");
    }

    public partial class GameEnder
    {
        public bool gameEnding;
        /// <summary>
        /// The game ends here as soon as no map holds a spawned free colonist, and with no maps at
        /// all. RimWorld also counts colonists elsewhere, such as in caravans, and ends the game
        /// only after a delay.
        /// </summary>
        public void CheckOrUpdateGameOver() => gameEnding = Find.Maps.All(m => m.mapPawns.FreeColonistsSpawnedCount == 0);
    }
}
