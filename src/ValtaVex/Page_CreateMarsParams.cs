/*
 * Shows a setup page where the player picks one of three planets, then generates the world and
 * moves on. DoWindowContents splits the window into three equal columns, and DoPlanet draws a card
 * in each. Clicking a playable card writes that PlanetDef into the current scenario's first
 * ScenPart_Planet. Pressing next calls CanDoNext, which fixes the game settings and queues world
 * generation as a long event. When generation finishes, the next page opens and this page closes.
 */
using System.Linq;
using RimWorld;
using Verse;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using Verse.Sound;
using Verse.Profile;
using RimWorld.Planet;
using UnityEngine;

namespace ValtaVex
{
	[StaticConstructorOnStartup]
	public class Page_CreateMarsParams : Page
	{
		public override string PageTitle
		{
			get
			{
				return "Configure Mars";
			}
		}

        /// <summary>
        /// Called from PreOpen, so every opening starts with a fresh random seed and default
        /// settings. Dev mode in the editor uses 5% coverage instead of 30%.
        /// </summary>
        public void Reset()
        {
            this.seedString = GenText.RandomSeedString();
            this.planetCoverage = .3f;
            if (Prefs.DevMode && UnityData.isEditor)
            {
                this.planetCoverage = .05f;
            }
            this.rainfall = OverallRainfall.Normal;
            this.temperature = OverallTemperature.Normal;
            this.population = OverallPopulation.Normal;
        }

        public override void PreOpen()
		{
			base.PreOpen();
            Reset();
		}

        public override void PostOpen()
		{
			base.PostOpen();
			TutorSystem.Notify_Event("PageStart-CreateWorldParams");
		}

		/// <summary>
		/// Unplayable planets ignore clicks and are drawn dimmed with an Unavailable label. The
		/// selected planet gets an outline.
		/// </summary>
		public void DoPlanet(Rect bo, PlanetDef scn)
		{
			var part = Current.Game.Scenario.parts.OfType<ScenPart_Planet>().FirstOrDefault();
			if (scn.Playable && Widgets.ButtonInvisible(bo))
			{
				part.planet = scn;
            }

            Rect rect = bo.ContractedBy(10);
            Widgets.DrawMenuSection(rect);
            // Setting the height to the width makes the thumbnail from UI/<label>Thumb square. The
            // label and description are then drawn below it.
            rect.height = rect.width;
            rect = rect.ContractedBy(1f);
            if (part.planet == scn)
            {
                DubGUI.DrawOutline(bo.ContractedBy(10f));
            }
            Widgets.DrawTextureFitted(rect.ContractedBy(1f), ContentFinder<Texture2D>.Get("UI/" + scn.label + "Thumb"), 1);

            if (!scn.Playable)
            {
                Widgets.DrawBoxSolid(bo.ContractedBy(10f), Color.black * .6f);
                Text.Anchor = TextAnchor.MiddleCenter;
                Widgets.Label(rect, "Unavailable");
            }

            rect.y = rect.yMax;
            rect = rect.ContractedBy(10f);

            Text.Anchor = TextAnchor.MiddleCenter;
            Text.Font = GameFont.Medium;
            Widgets.Label(rect, scn.label);
            // Restores the default anchor and font for any GUI code drawn after this card.
            Text.Anchor = TextAnchor.UpperLeft;
            Text.Font = GameFont.Small;
            rect.y += 25;
            Widgets.Label(rect, scn.description);
        }

        public override void DoWindowContents(Rect rect)
		{
			DrawPageTitle(rect);
            var rect2 = rect;
            rect2.height -= 100;
            rect2.y += 25;
            rect2.width /= 3;
            DoPlanet(rect2, Planets.Moon);
            rect2.x = rect2.xMax;
            DoPlanet(rect2, Planets.Mars);
            rect2.x = rect2.xMax;
            DoPlanet(rect2, Planets.Europa);
            rect2.x = rect2.xMax;
			DoBottomButtons(rect, null);
		}

        /// <summary>
        /// Returns false even on success, so the base flow does not advance at once and the page
        /// moves on itself after generation. Settings are fixed: map size 300, Cassandra on Rough,
        /// permadeath off, and a coverage 1 world with almost no rain or population under a new
        /// random seed.
        /// </summary>
        public override bool CanDoNext()
        {
            if (!base.CanDoNext())
            {
                return false;
            }
            Find.GameInitData.mapSize = 300;
            DifficultyDef difficulty = DifficultyDefOf.Rough;
            Find.GameInitData.permadeathChosen = true;
            Find.GameInitData.permadeath = false;
            Current.Game.storyteller = new Storyteller(StorytellerDefOf.Cassandra, difficulty);
            LongEventHandler.QueueLongEvent(delegate()
            {
                Find.GameInitData.ResetWorldRelatedMapInitData();
                Current.Game.World = WorldGenerator.GenerateWorld(1, GenText.RandomSeedString(), OverallRainfall.AlmostNone, OverallTemperature.LittleBitColder, OverallPopulation.AlmostNone, null);
                LongEventHandler.ExecuteWhenFinished(delegate()
                {
                    // Runs only after generation has finished, so the next page sees the new
                    // world.
                    if (this.next != null)
                    {
                        Find.WindowStack.Add(this.next);
                    }
                    MemoryUtility.UnloadUnusedUnityAssets();
                    Find.World.renderer.RegenerateAllLayersNow();
                    this.Close(true);
                });
            }, "GeneratingWorld", true, null);
            return false;
        }

        private RimWorld.StorytellerDef chosenStoryteller;

        private RimWorld.DifficultyDef difficulty;

        private bool initialized;

        private float planetCoverage;

        private OverallPopulation population;

        private OverallRainfall rainfall;

        /// <summary>
        /// Loaded in the static constructor, which StaticConstructorOnStartup runs once startup
        /// loading is done.
        /// </summary>
        private static readonly Texture2D StorytellerHighlightTex = ContentFinder<Texture2D>.Get("UI/HeroArt/Storytellers/Highlight", true);

        private Vector2 scrollPosition;

        private string seedString;

        private static readonly float[] PlanetCoverages = new float[]
        {
            0.3f,
            0.5f,
            1f
        };

        private static readonly float[] PlanetCoveragesDev = new float[]
        {
            0.05f,
            0.3f,
            0.5f,
            1f
        };

        private OverallTemperature temperature;

        private Rect viewRect;
    }
}
