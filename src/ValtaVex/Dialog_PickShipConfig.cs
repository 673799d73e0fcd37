/*
 * Shows a modal, game-pausing window where the player renames a ship and picks between the two
 * configurations, crew or cargo. The name and choice are edited on this window's own copies,
 * ShipName and SelectedConfig, which the constructor seeds from the ShipData. They are written
 * back to the ship only when Accept is pressed. Closing any other way leaves the ship untouched.
 * The config setter on the ship runs only when the chosen config differs from the current one.
 */
using UnityEngine;
using Verse;
using Verse.Sound;

namespace ValtaVex;

/// <summary>
/// The attribute makes the static Booster texture load once the game's content is available, since
/// ContentFinder cannot be used before then.
/// </summary>
[StaticConstructorOnStartup]
public class Dialog_PickShipConfig : Window
{
    private static readonly Texture2D Booster = ContentFinder<Texture2D>.Get("UI/booster");
    protected ShipData ship;
    public shipConfig SelectedConfig;
    public string ShipName;

    public Dialog_PickShipConfig(ShipData ship)
    {
        ShipName = ship.shipName;
        SelectedConfig = ship.ShipConfig;
        this.ship = ship;
        forcePause = true;
        doCloseX = true;
        doCloseButton = true;
        closeOnClickedOutside = true;
        absorbInputAroundWindow = true;
    }

    public override Vector2 InitialSize => new Vector2(500f, 250f);

    public override void DoWindowContents(Rect outRect)
    {
        Widgets.DrawTextureFitted(outRect.LeftPart(0.3f), Booster, 1f);
        var rect2 = outRect.RightPart(0.7f).TopPartPixels(30f);
        ShipName = Widgets.TextEntryLabeled(rect2, "Ship Name", ShipName);
        rect2.y += rect2.height + 3f;
        // The checkbox allows only two states: ticked means Crew and unticked means Cargo, so any
        // other config value is replaced by Cargo on the first frame drawn.
        var flag = SelectedConfig == shipConfig.Crew;
        Widgets.CheckboxLabeled(rect2, "Crew", ref flag);
        if (flag)
            SelectedConfig = shipConfig.Crew;
        else
            SelectedConfig = shipConfig.Cargo;
        rect2.y += rect2.height + 3f;
        if (Widgets.ButtonText(rect2, "Accept"))
        {
            SoundDefOf.Click.PlayOneShotOnCamera();
            ship.shipName = ShipName;
            // Skipping an unchanged config avoids running setCrewConfig or setCargoConfig again on
            // a ship already in that state.
            if (ship.ShipConfig != SelectedConfig)
            {
                if (SelectedConfig == shipConfig.Crew) ship.setCrewConfig();
                if (SelectedConfig == shipConfig.Cargo) ship.setCargoConfig();
            }

            Close();
        }

        rect2.y += rect2.height + 3f;
        Widgets.Label(rect2, "+1 month preparation time");
        GenUI.ResetLabelAlign();
        Text.Font = GameFont.Small;
    }
}
