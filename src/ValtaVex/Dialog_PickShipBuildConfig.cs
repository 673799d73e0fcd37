/*
 * A paused window for starting construction of a new ship: it proposes a name, lets the player
 * edit it, toggles between crew and cargo layouts, and on confirm creates the ship in the building
 * state with a construction timer.
 */
using RimWorld;
using System;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.AI.Group;
using Verse.AI;
using Verse.Sound;
using RimWorld.Planet;
using Verse.Noise;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Dialog_PickShipBuildConfig : Window
    {
        public WorldComp_Fleet fleet;
        public override Vector2 InitialSize
        {
            get
            {
                return new Vector2(500f, 250f);
            }
        }
        public Dialog_PickShipBuildConfig(WorldComp_Fleet fleet)
        {
            this.fleet = fleet;
            this.forcePause = true;
            this.doCloseX = true;
            this.doCloseButton = true;
            this.closeOnClickedOutside = true;
            this.absorbInputAroundWindow = true;
            WorldComp_Fleet Fleet = Find.World.GetComponent<WorldComp_Fleet>();
            // Picks at random a name from MarsShipUtil.ShipNames that no ship in the fleet uses
            // yet.
            ShipName = MarsShipUtil.ShipNames.Where(z =>
             !Fleet.Ships.Any(x => x.shipName == z)
             ).RandomElement();
            // If no usable name comes back, the fallback counts the fleet, e.g. three ships give
            // "ILAV 3".
            if (string.IsNullOrEmpty(ShipName))
            {
                ShipName = "ILAV " + (Fleet.Ships.Count);
            }
        }

        public shipConfig SelectedConfig;
        public string ShipName;

        private static readonly Texture2D Booster = ContentFinder<Texture2D>.Get("UI/booster");
        private static readonly Texture2D cargobooster = ContentFinder<Texture2D>.Get("UI/cargobooster");
        public override void DoWindowContents(Rect outRect)
        {
            Widgets.DrawTextureFitted(GenUI.LeftPart(outRect, 0.3f), Booster, 1f);
            Rect Body = GenUI.TopPartPixels(GenUI.RightPart(outRect, 0.7f), 30f);
            ShipName = Widgets.TextEntryLabeled(Body, "Ship Name", ShipName);
            Body.y += Body.height + 3;

            // The checkbox is derived from the selection each frame: checked means Crew and
            // unchecked means Cargo.
            bool CrewShip = SelectedConfig == shipConfig.Crew;

            Widgets.CheckboxLabeled(Body, "Crew", ref CrewShip);
            if (CrewShip)
            {
                SelectedConfig = shipConfig.Crew;
            }
            else
            {
                SelectedConfig = shipConfig.Cargo;
            }
            Body.y += Body.height + 3;
            // Only an exactly empty name blocks the button.
            if (Widgets.ButtonText(Body, "Start construction") && ShipName != string.Empty)
            {
                SoundDefOf.Click.PlayOneShotOnCamera();

                ShipData newShip = MarsShipUtil.CreateNewShip(DubDef.ShipA, false, SelectedConfig);
                newShip.shipName = ShipName;


                newShip.missionState = missionStatus.Building;
                // 2,400,000 ticks is 40 days at 60,000 ticks a day.
                newShip.timer = 2400000;

                this.Close();
            }

            // Resets the text alignment and font to their defaults once the window is drawn.
            GenUI.ResetLabelAlign();
            Text.Font = GameFont.Small;
        }

    }
}
