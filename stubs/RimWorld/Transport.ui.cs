// Stand-in for the game host (RimWorld): only what this program calls; the transport-loading dialog and its widgets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public partial class CompTransporter
    {
        public List<TransferableOneWay> leftToLoad;
    }

    public static partial class CaravanThingsTabUtility
    {
        public static readonly Texture2D AbandonButtonTex = new Texture2D();
    }

    public static partial class CaravanUIUtility
    {
        public partial struct CaravanInfo
        {
            public float massUsage, massCapacity;
            public CaravanInfo(float massUsage, float massCapacity, string massCapacityExplanation, float tilesPerDay, string tilesPerDayExplanation, float daysWorthOfFood, float foragedFoodPerDay, string foragedFoodPerDayExplanation, float visibility, string visibilityExplanation, float extraMassUsage = -1f, float extraMassCapacity = -1f, string extraMassCapacityExplanation = null) { this.massUsage = massUsage; this.massCapacity = massCapacity; }
        }
        /// <summary>
        /// This stub draws only a mass label. RimWorld's readout also shows speed, food, foraging
        /// and visibility.
        /// </summary>
        public static void DrawCaravanInfo(CaravanInfo info, CaravanInfo? info2, int currentTile, int? ticksToArrive, float lastMassFlashTime, Rect rect, bool lerpMassColor = true, string extraDaysWorthOfFoodTipInfo = null, bool multiline = false) =>
            Widgets.Label(rect, "Mass " + info.massUsage + "/" + info.massCapacity);
    }

    public partial class TransferableOneWayWidget
    {
        public List<TransferableOneWay> transferables = new List<TransferableOneWay>();
        /// <summary>
        /// The stub draws a label and a "+" button per row. RimWorld's widget also lets counts be
        /// lowered or typed in.
        /// </summary>
        public void OnGUI(Rect inRect, ref bool anythingChanged)
        {
            for (int i = 0; i < transferables.Count; i++)
            {
                TransferableOneWay t = transferables[i];
                var row = new Rect(inRect.x, inRect.y + i * 30f, inRect.width, 30f);
                Widgets.Label(row.LeftPart(0.6f), t.AnyThing.LabelCap);
                if (Widgets.ButtonText(row.RightPart(0.2f), "+")) { t.ForceTo(Mathf.Min(t.CountToTransfer + 1, t.things.Sum(x => x.stackCount))); anythingChanged = true; }
            }
        }
    }

    public partial class Dialog_LoadTransporters : Window
    {
        public enum Tab { Pawns, Items }
        public static List<TabRecord> tabsList = new List<TabRecord>();
        public Map map;
        public List<CompTransporter> transporters;
        public List<TransferableOneWay> transferables = new List<TransferableOneWay>();
        public TransferableOneWayWidget pawnsTransfer = new TransferableOneWayWidget(), itemsTransfer = new TransferableOneWayWidget();
        public Tab tab = Tab.Pawns;
        public bool autoLoot;
        public float lastMassFlashTime = -9999f, TilesPerDay, DaysWorthOfFood, ForagedFoodPerDay, Visibility, CaravanMassUsage, CaravanMassCapacity;
        public string cachedTilesPerDayExplanation, cachedForagedFoodPerDayExplanation, cachedVisibilityExplanation, cachedCaravanMassCapacityExplanation;
        public Vector2 BottomButtonSize => new Vector2(160f, 40f);
        public string TransportersLabel => transporters[0].parent.def.label;
        public float MassCapacity => transporters.Sum(t => t.massCapacityOverride >= 0f ? t.massCapacityOverride : t.Props.massCapacity);
        public float MassUsage => transferables.Sum(t => t.CountToTransfer * t.ThingDef.GetStatValueAbstract(StatDefOf.Mass));
        public bool LoadingInProgressOrReadyToLaunch => transporters.Any(t => t.LoadingInProgressOrReadyToLaunch);
        public Dialog_LoadTransporters(Map map, List<CompTransporter> transporters)
        {
            this.map = map;
            this.transporters = transporters.ToList();
            forcePause = true;
            absorbInputAroundWindow = true;
            CalculateAndRecacheTransferables();
        }
        public void CalculateAndRecacheTransferables()
        {
            // Every thing here becomes its own transferable. RimWorld merges matching things into
            // one entry.
            transferables = map.listerThings.AllThings.Where(t => t.Spawned && (t.def.category == ThingCategory.Item || t is Pawn p && p.Faction == Faction.OfPlayer))
                .Select(t => new TransferableOneWay { things = new List<Thing> { t } }).ToList();
            pawnsTransfer.transferables = transferables.Where(t => t.AnyThing is Pawn).ToList();
            itemsTransfer.transferables = transferables.Where(t => !(t.AnyThing is Pawn)).ToList();
            CountToTransferChanged();
        }
        /// <summary>
        /// This is empty here, so the cached mass and travel figures are never refreshed. RimWorld
        /// marks them for recalculation.
        /// </summary>
        public void CountToTransferChanged() { }
        public void SetToLoadEverything()
        {
            foreach (TransferableOneWay t in transferables) t.ForceTo(t.things.Sum(x => x.stackCount));
            CountToTransferChanged();
        }
        public bool TryAccept()
        {
            List<TransferableOneWay> chosen = transferables.Where(t => t.CountToTransfer > 0).ToList();
            // The stub refuses silently. RimWorld shows a message saying why nothing can be
            // loaded.
            if (chosen.Count == 0 || MassUsage > MassCapacity) return false;
            int group = transporters[0].parent.thingIDNumber;
            foreach (CompTransporter c in transporters) { c.groupID = group; c.leftToLoad = chosen; }
            return true;
        }
        public void LoadInstantly()
        {
            foreach (TransferableOneWay t in transferables.Where(t => t.CountToTransfer > 0))
                foreach (Thing thing in t.things.ToList()) { if (thing.Spawned) thing.DeSpawn(); transporters[0].innerContainer.TryAdd(thing); }
            foreach (CompTransporter c in transporters) c.leftToLoad = null;
        }
        public bool DebugTryLoadInstantly()
        {
            if (!TryAccept()) return false;
            LoadInstantly();
            return true;
        }
        public void DoBottomButtons(Rect rect)
        {
            if (Widgets.ButtonText(new Rect(rect.width / 2f - BottomButtonSize.x / 2f, rect.height - 55f, BottomButtonSize.x, BottomButtonSize.y), "AcceptButton".Translate()) && TryAccept()) { if (autoLoot) LoadInstantly(); Close(false); }
            if (Widgets.ButtonText(new Rect(rect.width / 2f + BottomButtonSize.x / 2f + 10f, rect.height - 55f, BottomButtonSize.x, BottomButtonSize.y), "CancelButton".Translate())) Close();
        }
        public override void DoWindowContents(Rect inRect)
        {
            bool changed = false;
            (tab == Tab.Pawns ? pawnsTransfer : itemsTransfer).OnGUI(new Rect(inRect.x, inRect.y, inRect.width, inRect.height - 59f), ref changed);
            DoBottomButtons(inRect);
        }
    }
}
