/*
 * Types here describe landing locations on a planet and draw them on the landing-site page.
 * XMLDatabase keeps a per-type list of feature records and gives each an index. LocationDef is a
 * def for one site: its tile, biome, hilliness and generation settings. It can draw a list row, an
 * info panel and a map-seed panel. Draw handles selection: a click stores the def in the static
 * Page_SelectLandingSite.hoverDef, which the seed panel reads back. In planet view a click also
 * writes the site's elevation, biome and hilliness into the world grid tile. The seed and size
 * controls write straight into Find.World.info.seedString and Current.Game.initData.mapSize.
 */
using System.Collections.Generic;
using Verse;
using Verse.Sound;
using RimWorld;
using UnityEngine;
using System.Linq;
using System.Text;
using RimWorld.Planet;

namespace ValtaVex
{
    public class LandingSite
    {
        public int Tile;
        public string MapFile = "";
    }

    /// <summary>
    /// Base for XMLDatabase entries; index is filled in by XMLDatabase.Add, not by the record
    /// itself.
    /// </summary>
    public class Defx
    {
        public ushort index;
    }
    public class feature : Defx //just for storing data
    {
        public float centerlatitude;

        public float centerlongitude;

        public string cleanName;

        public float diameter;

        public string featuretype;

        public string system;

        /// <summary>
        /// LocationDef.GetFeature compares the field cleanName with its own Feature string to find
        /// its record.
        /// </summary>
        public string target;
    }
    /// <summary>
    /// Each closed type T gets its own static defsList, so feature records and other Defx types are
    /// numbered separately.
    /// </summary>
    public static class XMLDatabase<T> where T : Defx, new()
    {
        public static List<T> defsList = new List<T>();

        public static void Add(IEnumerable<T> defs)
        {
            foreach (T item in defs)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Each def's index is its position in defsList: the first added gets 0, the third gets 2.
        /// An error is logged once the count passes 65536, which is the number of values a ushort
        /// index can hold.
        /// </summary>
        public static void Add(T def)
        {
            defsList.Add(def);
            if (defsList.Count > 65536)
            {
                Log.Error("Too many " + typeof(T) + "; over " + 65535);
            }

            def.index = (ushort)(defsList.Count - 1);

        }
    }

    public class LocationDef : Def
    {
        public BiomeDef Biome;

        public string Feature;

        public float LavaChannels;

        public float RiverChannels;

        public PlanetDef Planet;

        public string Preview;

        public int Tile;

        /// <summary>
        /// This is evaluated on every access: it does a linear search of the planet's features for
        /// the first whose cleanName equals Feature. The result is null when none matches, and both
        /// drawers check for that.
        /// </summary>
        public feature GetFeature => Planet.GetFeatures.FirstOrDefault(delegate (feature x)
        {
            return x.cleanName == Feature;
        });

        public Texture2D Icon
        {
            get
            {
                // Passing false makes a missing Preview texture return null quietly, and the black
                // fallback means drawers never receive null.
                Texture2D texture2D = ContentFinder<Texture2D>.Get(Preview, false);
                if (texture2D != null)
                {
                    return texture2D;
                }
                return Texture2D.blackTexture;
            }
        }

        /// <summary>
        /// These defaults hold whenever a location def's XML leaves the field out.
        /// </summary>
        public bool AutoGenMap = true;
        public float Elevation = 0.5f;
        public Hilliness Hills = Hilliness.Mountainous;

        public bool Lavatubes = true;
        public int MapSize = 300;

        public float Ice = 5;
        public float Minerals = 5;
        public float Landing = 5;
        public float Regolith = 5;

        public bool StartingLander = true;
        public List<ThingDef> ThingsToSpawn = new List<ThingDef>();

        /// <summary>
        /// The layout is a 260-pixel framed square centred across the top, holding a 256-pixel map
        /// preview. Below it come 25-pixel rows spaced 35 pixels apart: the seed label and reroll
        /// button, the map-size slider, and the seed text field with its Update button. Last comes
        /// a details block.
        /// </summary>
        public void DrawMapSeedPanel(Rect rec)
        {
            GUI.BeginGroup(rec);
            Rect inRectPic = new Rect(0f, 20f, 260f, 260f);
            // Centring first and then resetting y keeps the square horizontally centred but pinned
            // to the top edge.
            inRectPic.center = new Rect(0f, 0f, rec.width, rec.height).center;
            inRectPic.y = 0f;
            Widgets.DrawMenuSection(inRectPic);
            Rect rect2 = new Rect(0f, 0f, 256f, 256f);
            rect2.center = inRectPic.center;

            // The preview is only drawn once ScreenshotUtil has produced a map texture.
            if (ScreenshotUtil.MapTexture != null)
                Widgets.DrawTextureFitted(rect2, ScreenshotUtil.MapTexture, 1f);
            inRectPic.y = rect2.yMax + 10;
            inRectPic.height = 30;
            // The text area ends up as tall as rec minus 30 pixels, starting 10 pixels under the
            // preview.
            inRectPic.height = rec.height - inRectPic.height;
            Rect topRect = inRectPic.TopPartPixels(25);
            Widgets.Label(topRect.LeftHalf(), "Site Seed");

            //reroll
            if (Widgets.ButtonText(topRect.RightHalf(), "New site"))
            {
                // The reroll swaps in a fresh random seed and rebuilds the preview for the hovered
                // def's tile.
                SoundDefOf.Tick_Tiny.PlayOneShotOnCamera();
                Find.World.info.seedString = GenText.RandomSeedString();
                ScreenshotUtil.Reroll(Page_SelectLandingSite.hoverDef.Tile);
            }
            topRect.y += 35;
            // The slider runs 100 to 300 in steps of 10, and its value is written into the game's
            // init data on every frame it is drawn.
            Current.Game.initData.mapSize = (int)Widgets.HorizontalSlider(topRect, (float)Current.Game.initData.mapSize, 100f, 300f, false, "Map size " + Current.Game.initData.mapSize, null, null, 10f);
            topRect.y += 35;
            // The typed seed is stored at once; the preview only changes when Update rebuilds it
            // for this def's Tile.
            Find.World.info.seedString = Widgets.TextField(topRect.LeftPart(0.7f), Find.World.info.seedString);
            if (Widgets.ButtonText(topRect.RightPart(0.3f), "Update"))
            {
                ScreenshotUtil.Reroll(Tile);
            }
            topRect.y += 35;
            topRect.height = 300;

            //data
            Text.Font = GameFont.Small;
            // The location and feature lines come from the hovered def, and both are left out when
            // it has no matching feature.
            feature feature = Page_SelectLandingSite.hoverDef.GetFeature;

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine();
            if (feature != null)
            {
                stringBuilder.AppendLine("Location: " + feature.cleanName);
                stringBuilder.AppendLine("Feature: " + feature.featuretype);
            }
            stringBuilder.AppendLine($"{"Terrain".Translate()}: {Hills.GetLabelCap()}");
            stringBuilder.AppendLine("Rocks: " + Find.World.NaturalRockTypesIn(Tile).Select<ThingDef, string>((ThingDef x) => x.label).ToCommaList(false, false));
            // TrimEndNewlines drops the newline that the last AppendLine added.
            Widgets.Label(topRect, stringBuilder.ToString().TrimEndNewlines());
            Text.Font = GameFont.Small;
            GUI.EndGroup();
        }

        /// <summary>
        /// The same picture box as the seed panel sits 10 pixels from the top and shows Icon. Below
        /// it a 30-pixel strip holds the label in medium font, and the description fills the
        /// remaining height.
        /// </summary>
        public void DrawInfoPanel(Rect rec)
        {
            GUI.BeginGroup(rec);
            Rect inRectPic = new Rect(0f, 20f, 260f, 260f);
            inRectPic.center = new Rect(0f, 0f, rec.width, rec.height).center;
            inRectPic.y = 10f;
            Widgets.DrawMenuSection(inRectPic);
            Rect rect2 = new Rect(0f, 0f, 256f, 256f);
            rect2.center = inRectPic.center;

            Widgets.DrawTextureFitted(rect2, Icon, 1f);
            inRectPic.y = inRectPic.yMax + 10;
            inRectPic.height = 30;
            inRectPic.height = rec.height - inRectPic.height;
            Rect rect3 = inRectPic.TopPartPixels(30f);

            Text.Font = GameFont.Medium;
            Widgets.Label(rect3, label);
            Text.Font = GameFont.Small;
            inRectPic.height -= 30;
            inRectPic.y += 30;
            Widgets.Label(inRectPic, description.TrimEndNewlines());
            GUI.EndGroup();
        }

        public void SplitGauge(float val)
        {
        }

        /// <summary>
        /// Draws one list row. It is shaded and outlined while hovered or while it is the selected
        /// def.
        /// </summary>
        public void Draw(Rect canvas, bool drawpics)
        {
            if (Mouse.IsOver(canvas) || Page_SelectLandingSite.hoverDef == this)
            {
                Widgets.DrawBoxSolid(canvas, Color.black * 0.5f);
                DubGUI.DrawOutline(canvas);
            }
            Rect _rect = canvas.ContractedBy(4);

            Rect rect2 = _rect;
            Rect rect3 = _rect;
            // The icon slot is a square as wide as the row is tall, at the right end of the row.
            rect2.width = _rect.height;
            rect2.x = canvas.width - rect2.width;
            rect2 = rect2.ContractedBy(2);
            if (drawpics)
            {
                Widgets.DrawBoxSolid(rect2.ContractedBy(2), Color.black);
                Widgets.DrawTextureFitted(rect2.ContractedBy(4f), Icon, 1);
                // The text column stops where the icon begins only when pictures are drawn;
                // otherwise it spans the whole row.
                rect3.width = rect2.x;
            }
            Text.Font = GameFont.Small;
            Widgets.Label(rect3.TopPartPixels(25), label.CapitalizeFirst());
            Text.Font = GameFont.Tiny;
            feature feature = GetFeature;

            StringBuilder stringBuilder = new StringBuilder();
            if (feature != null)
            {
                stringBuilder.AppendLine("Feature: " + feature.featuretype);
            }
            stringBuilder.AppendLine($"{"Terrain".Translate()}: {Hills.GetLabelCap()}");
            stringBuilder.AppendLine("Rocks: " + Find.World.NaturalRockTypesIn(Tile).Select<ThingDef, string>((ThingDef x) => x.label).ToCommaList(false, false));
            // Under the 25-pixel title line, the details fill the rest of the text column in tiny
            // font.
            Widgets.Label(rect3.BottomPartPixels(rect3.height - 25), stringBuilder.ToString().TrimEndNewlines());
            Text.Font = GameFont.Small;

            // An invisible button over the whole row turns a click into selection.
            if (Widgets.ButtonInvisible(_rect))
            {
                Page_SelectLandingSite.hoverDef = this;
                Page_SelectLandingSite.DoingMapSettings = false;
                // World-grid edits and the starting tile are applied only while the globe is
                // shown, so the selected tile takes this site's terrain before the camera jumps to
                // it.
                if (Find.World.renderer.wantedMode == WorldRenderMode.Planet)
                {
                    Find.WorldGrid[Tile].elevation = Elevation;
                    Find.WorldGrid[Tile].biome = Biome;
                    Find.WorldGrid[Tile].hilliness = Hills;
                    Find.GameInitData.startingTile = this.Tile;
                    Find.WorldCameraDriver.JumpTo(this.Tile);
                }
                SoundDefOf.Designate_DragStandard_Changed.PlayOneShotOnCamera();
            }
            Text.Font = GameFont.Small;
        }

    }
}
