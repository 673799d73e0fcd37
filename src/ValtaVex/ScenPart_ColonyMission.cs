/*
 * A scenario part that sets up a landing-style colony start. The scenario editor exposes an
 * extra-ship count and a fast-timer checkbox. ExposeData saves both together with MissionMode.
 * GenerateIntoMap copies the mode and timer speed into the WorldComp_Fleet world component, then
 * spawns the location's items and three supply pods. It then creates a lead ship whose lander
 * carries the starting pawns and every scenario part's starting things, and queues the extra ships
 * with staggered timers. PostMapGenerate adds a permanent MartianAtmosphere condition to each
 * generated map.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class ScenPart_ColonyMission : ScenPart
    {
		public bool fastMode;
        public missionMode MissionMode = missionMode.Colony;
        public float shipCount;
        public string shipCountBuff;
        public override void DoEditInterface(Listing_ScenEdit listing)
        {
            // The part's rect is three rows tall and is sliced into thirds. The two widgets draw
            // into the middle third and the bottom third.
            Rect rect = listing.GetScenPartRect(this, ScenPart.RowHeight*3);
            listing.ColumnWidth = (rect.width - 21.5f) / 2f;
            Rect left2 = new Rect(rect.x, rect.y, rect.width, rect.height/3);
            Rect left = new Rect(rect.x, rect.y + rect.height / 3, rect.width, rect.height / 3);
            Rect right = new Rect(rect.x, rect.y + (rect.height * 2 / 3), rect.width, rect.height / 3);
            // The numeric field keeps shipCount between 0 and 10, and shipCountBuff holds the raw
            // text between frames while the user types.
            Widgets.TextFieldNumericLabeled(left, "Extra Ships   ", ref shipCount, ref shipCountBuff, 0, 10);
            Widgets.CheckboxLabeled(right, "Turbo Fleet Timers", ref this.fastMode, false);
        }
        private IEnumerable<missionMode> modes()
        {
            yield return missionMode.Colony;
            yield return missionMode.Rescue;
        }
        public override string Summary(Scenario scen)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The summary reports only the extra ship count, not the mode or the timer setting.
            stringBuilder.AppendLine("Extra Ships:" + this.shipCount.ToString());
            return stringBuilder.ToString();
        }
        public override void ExposeData()
        {
            base.ExposeData();
            // These defaults apply when a save has no value under the key, so a missing
            // MissionMode loads as Colony.
            Scribe_Values.Look<float>(ref this.shipCount, "shipCount", 0f, false);
            Scribe_Values.Look<bool>(ref this.fastMode, "fastMode", false, false);
            Scribe_Values.Look<missionMode>(ref this.MissionMode, "MissionMode", missionMode.Colony, false);
        }
        public override void GenerateIntoMap(Map map)
		{
            WorldComp_Fleet world_Comp = Find.World.GetComponent<WorldComp_Fleet>(); ;
            world_Comp.MissionMode = MissionMode;
            // The component's timerSpeed is only written when fastMode is on; otherwise it keeps
            // its existing value.
            if (fastMode) world_Comp.timerSpeed = 10;
            // The location data is the first LocationDef whose Tile equals the generated map's
            // tile.
            LocationDef locationDef = DefDatabase<LocationDef>.AllDefs.Where(d => d.Tile == map.Tile).FirstOrDefault();
            Thing thing;

            foreach (ThingDef item in locationDef.ThingsToSpawn)
            {
                thing = ThingMaker.MakeThing(item);
                // Any item for which no free rect of its size can be found is simply not spawned.
                if (DubUtils.TryFindSpawnRect(thing.def.size, map, out IntVec3 pos))
                {
                    GenPlace.TryPlaceThing(thing, pos, map, ThingPlaceMode.Direct);
                }
            }
            // Three pods are built the same way. The first two each get aluminium, steel and
            // polymer crate sets, and the third gets two Tech sets. Each pod is placed only if a
            // spawn rect is found.
            ResourceDrop drop = ThingMaker.MakeThing(DubDef.ResourcePod) as ResourceDrop;
            drop.SetFactionDirect(Faction.OfPlayer);
            drop.cargo.GenSupplySet(CargoDef.Crate_Aluminium);
            drop.cargo.GenSupplySet(CargoDef.Crate_Steel);
            drop.cargo.GenSupplySet(CargoDef.Crate_Polymer);
            if (DubUtils.TryFindSpawnRect(DubDef.ResourcePod.Size, map, out IntVec3 pos2))
            {
                GenPlace.TryPlaceThing(drop, pos2, map, ThingPlaceMode.Direct);
            }
            drop = ThingMaker.MakeThing(DubDef.ResourcePod) as ResourceDrop;
            drop.SetFactionDirect(Faction.OfPlayer);
            drop.cargo.GenSupplySet(CargoDef.Crate_Aluminium);
            drop.cargo.GenSupplySet(CargoDef.Crate_Steel);
            drop.cargo.GenSupplySet(CargoDef.Crate_Polymer);
            if (DubUtils.TryFindSpawnRect(DubDef.ResourcePod.Size, map, out pos2))
            {
                GenPlace.TryPlaceThing(drop, pos2, map, ThingPlaceMode.Direct);
            }
            drop = ThingMaker.MakeThing(DubDef.ResourcePod) as ResourceDrop;
            drop.SetFactionDirect(Faction.OfPlayer);
            drop.cargo.GenSupplySet(CargoDef.Tech);
            drop.cargo.GenSupplySet(CargoDef.Tech);
            if (DubUtils.TryFindSpawnRect(DubDef.ResourcePod.Size, map, out pos2))
            {
                GenPlace.TryPlaceThing(drop, pos2, map, ThingPlaceMode.Direct);
            }
            ShipData shipData = MarsShipUtil.CreateNewShip(DubDef.ShipA, true, shipConfig.Crew);
            // The lander goes to whatever player home map is found here, which is not necessarily
            // the map passed in.
            Map m = Find.AnyPlayerHomeMap;
            int tile = m.Tile;
            IntVec3 intVec = IntVec3.Invalid;
            // Up to 500 landing-zone searches are made, stopping at the first valid cell.
            for (int i = 0; i < 500; i++)
            {
                intVec = MarsShipUtil.FindLandingZone(shipData.shipDef, m, true);
                if (intVec.IsValid)
                {
                    break;
                }
            }
            // If every search fails, the ship lands at the map centre and a dialog tells the
            // player to fly manually.
            if (!intVec.IsValid)
            {
                intVec = m.Center;
                tile = m.Tile;
                Find.WindowStack.Add(new Dialog_MessageBox("Computer guidance is unable to find a safe landing site, you must fly manually!"));
            }
            Find.CameraDriver.JumpToCurrentMapLoc(intVec);
            // The lander spawns on the map of the world object at the chosen tile.
            Fleet_ShipLander lander = (Fleet_ShipLander)GenSpawn.Spawn(DubDef.ShipLand, intVec, Find.WorldObjects.MapParentAt(tile).Map);
            lander.InitLander(shipData, 100f, 5f);
            shipData.missionState = missionStatus.Landing;
            // Each starting pawn has Hunting and Handling work disabled, is loaded into the
            // lander, is given a new EVA suit and is added to the ship's crew manifest.
            foreach (Pawn item in Find.GameInitData.startingAndOptionalPawns)
            {
                item.workSettings.Disable(WorkTypeDefOf.Hunting);
                item.workSettings.Disable(WorkTypeDefOf.Handling);
                Apparel apparel = ThingMaker.MakeThing(DubDef.Apparel_EVAsuit) as Apparel;
                lander.innerContainer.TryAdd(item);
                item.apparel.Wear(apparel, false, false);
                shipData.crewManifest.Add(item);

            }
            // Starting things from every scenario part, this one included, go into the lander
            // instead of onto the map. Any thing whose def can carry a faction is set to the
            // player's faction first.
            foreach (ScenPart item in Find.Scenario.AllParts)
            {
                foreach (Thing t in item.PlayerStartingThings().ToList())
                {
                    if (t.def.CanHaveFaction)
                    {
                        t.SetFactionDirect(Faction.OfPlayer);
                    }
                    lander.innerContainer.TryAdd(t);
                }
            }
            MarsShipUtil.GenerateCargoFromManifest(lander, shipData.cargoManifest);
            // Because shipCount is a float, a value of 2.5 still runs i = 0, 1, 2 and creates
            // three ships. Their timers are 0, 900000 and 1800000, so each ship comes 900000 ticks
            // after the one before.
            for (int i = 0; i < shipCount; i++)
            {
                MarsShipUtil.CreateNewShip(DubDef.ShipA, false, shipConfig.Crew).timer = 900000 * i;
            }
        }
        public override void PostWorldGenerate()
        {
        }

        public override void PostMapGenerate(Map map)
        {
            base.PostMapGenerate(map);
            // The condition is looked up by defName and made permanent before it is registered on
            // the map.
            GameCondition permanentCondition = GameConditionMaker.MakeConditionPermanent(GameConditionDef.Named("MartianAtmosphere"));
            map.GameConditionManager.RegisterCondition(permanentCondition);
        }
    }
}
