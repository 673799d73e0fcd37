/*
 * Defines a landing ship that is drawn above its map cell, plays an engine sound and, when close
 * to the ground, throws smoke, stones and fire glow and damages nearby things. It also defines two
 * inspector tabs, one for the cargo and one for the crew of a selected storage box, resource drop
 * or transporter, and a mote that waits before it starts to age. The ship holds its contents in
 * its own container, which is ticked with it and saved with it. The inventory tab lets the player
 * mark stored items for removal through a map designation. The crew tab lets the player drop a
 * pawn out of the selected holder.
 */
using HarmonyLib;
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.AI.Group;
using Verse.Sound;

namespace ValtaVex
{
    /// <summary>
    /// Flying ship entity whose drawn height comes from currentAltitude; ground effects and damage
    /// happen only while it is low and the engine has not been cut off.
    /// </summary>
    public class Fleet_ShipFlyer : ThingWithComps, IThingHolder
    {
        public float acceleration;
        public float currentAltitude;
        public bool EngineCutoff;
        public ShipGraphics graphics;
        public int graphint;
        public ShipData shipref;
        public float targetAltitude;
        public int shipID;
        public Sustainer wickSoundSustainer;
        /// <summary>
        /// Owned by this ship: it is ticked in Tick and saved deeply in ExposeData, so held things
        /// keep updating and survive a reload.
        /// </summary>
        public ThingOwner innerContainer;
        public Vector3 GroundPosition = Vector3.zero;
        public float EnginePower = 0.35f;
        public float FallRate;
        /// <summary>
        /// Three seconds in ticks at construction; a save without this field loads it as seven
        /// seconds instead.
        /// </summary>
        public int flare = GenTicks.SecondsToTicks(3);
        public float transitionTime = 5;
        public Fleet_ShipFlyer()
        {
            graphics = new ShipGraphics(this);
            innerContainer = new ThingOwner<Thing>(this);
        }
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // Only on load is the ship data looked up again by shipID, because the reference
            // itself is not saved, while shipID is.
            if (respawningAfterLoad) shipref = WorldComp_Fleet.GetShip(shipID);
        }
        public void GetChildHolders(List<IThingHolder> outChildren)
        {
            // Lets the game reach holders nested inside the contained things, not only this ship's
            // own container.
            ThingOwnerUtility.AppendThingHoldersFromThings(outChildren, GetDirectlyHeldThings());
        }
        public ThingOwner GetDirectlyHeldThings()
        {
            return innerContainer;
        }
        public override Vector3 DrawPos
        {
            // Lifts the sprite up the screen by the altitude and shifts it slightly sideways; at
            // altitude 20, x grows by 2 and z by 20, and at altitude 0 the ship is drawn on its
            // cell.
            get
            {
                var val = Position.ToVector3ShiftedWithAltitude(AltitudeLayer.MoteOverhead);
                val.x += currentAltitude * 0.1f;
                val.z += currentAltitude;
                return val;
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Deep.Look(ref innerContainer, "innerContainer", this);
            Scribe_Values.Look(ref shipID, "shipID");
            Scribe_Values.Look(ref FallRate, "FallRate");
            Scribe_Values.Look(ref acceleration, "acceleration");
            Scribe_Values.Look(ref targetAltitude, "targetAltitude");
            // If the key is absent from the save, the ship loads at altitude 200.
            Scribe_Values.Look(ref currentAltitude, "currentAltitude", 200);
            Scribe_Values.Look(ref flare, "flare", GenTicks.SecondsToTicks(7));
        }
        public override void Draw()
        {
            graphics.Draw();
        }
        public override void Tick()
        {
            base.Tick();
            innerContainer.ThingOwnerTick(true);
            // Cycles graphint 1, 2, 0, 1, 2, 0, and so on, one step per tick.
            graphint++;
            if (graphint > 2)
            {
                graphint = 0;
            }
            // The engine sound is started lazily on the first tick, and again if the sustainer is
            // ever null.
            if (wickSoundSustainer == null) StartWickSustainer();
            // Below altitude 20 with the engine running, snow is cleared in an 8 cell radius and
            // smoke is thrown every tick; stones and damage follow every 15 ticks, and below
            // altitude 7 a fire glow every 20 ticks.
            if (currentAltitude < 20 && !EngineCutoff)
            {
                DubUtils.DustComp(Map).DustGrid.RemoveRadial(GroundPosition.ToIntVec3(), Map, 8f, 0.3f, MapMeshFlag.Snow);
                ThrowSmoke(GroundPosition, Map, 2f);
                if (this.IsHashIntervalTick(15))
                {
                    ThrowStone(GroundPosition, Map, 2 * 0.25f);
                    DamageCloseThings();
                }
                if (currentAltitude < 7 && this.IsHashIntervalTick(20))
                {
                    ThrowFireGlow(GroundPosition.ToIntVec3(), Map, 2 * 3f);
                }
            }
        }
        public virtual SoundDef engineSustainer => DubDef.rocketEngineLand;
        public void StartWickSustainer()
        {
            var info = SoundInfo.InMap(this, MaintenanceType.PerTick);
            wickSoundSustainer = engineSustainer.TrySpawnSustainer(info);
        }
        /// <summary>
        /// Spawns one smoke mote at loc in a random direction at speed 5 to 6, scaled 1.5 to 2.5
        /// times size; nothing spawns where motes should not be shown.
        /// </summary>
        public void ThrowSmoke(Vector3 loc, Map map, float size)
        {
            if (!GenView.ShouldSpawnMotesAt(loc, map))
            {
                return;
            }
            var moteThrown = (MoteThrown)ThingMaker.MakeThing(DubDef.Mote_SmokeRocket);
            moteThrown.Scale = Rand.Range(1.5f, 2.5f) * size;
            moteThrown.rotationRate = Rand.Range(-30f, 30f);
            moteThrown.exactPosition = loc;
            moteThrown.SetVelocity(Rand.Range(0, 360), Rand.Range(5f, 6f));
            moteThrown.airTimeLeft = Rand.Range(1f, 8f);
            GenSpawn.Spawn(moteThrown, loc.ToIntVec3(), map);
        }
        public static void ThrowStone(Vector3 loc, Map map, float size)
        {
            // Uses a static fleck rather than a spawned thing; with size 0.5 from Tick the scale
            // falls between 0.75 and 1.25.
            var moteThrown = FleckMaker.GetDataStatic(loc, map, FleckDefOf.Stone, Rand.Range(1.5f, 2.5f) * size);
            moteThrown.airTimeLeft = Rand.Range(0.6f, 1.6f);
            moteThrown.velocitySpeed = Rand.Range(5f, 10);
            moteThrown.velocityAngle = Rand.Range(0, 360);
            moteThrown.rotationRate = Rand.Range(-30f, 30f);
            map.flecks.CreateFleck(moteThrown);
        }
        public static void ThrowObjectAt(Pawn thrower, IntVec3 targetCell, ThingDef mote)
        {
            if (!GenView.ShouldSpawnMotesAt(thrower.Position, thrower.Map))
            {
                return;
            }
            // The mote's speed per unit of air time; the flight time below is distance divided by
            // this speed.
            var num = Rand.Range(3.8f, 5.6f);
            var dest = targetCell.ToVector3Shifted() +
                       Vector3Utility.RandomHorizontalOffset(
                           (1f - thrower.skills.GetSkill(SkillDefOf.Shooting).Level / 20f) * 1.8f);
            dest.y = thrower.DrawPos.y;
            var moteThrown = (MoteThrown)ThingMaker.MakeThing(mote);
            moteThrown.Scale = 1f;
            moteThrown.rotationRate = Rand.Range(-300, 300);
            moteThrown.exactPosition = thrower.DrawPos;
            moteThrown.SetVelocity((dest - moteThrown.exactPosition).AngleFlat(), num);
            // Air time is the flat distance to the aimed point divided by the speed, rounded; for
            // a distance of 9 at speed 4.5 the mote flies for 2.
            moteThrown.airTimeLeft = Mathf.RoundToInt(
                (moteThrown.exactPosition - dest).MagnitudeHorizontal() / num);
            GenSpawn.Spawn(moteThrown, thrower.Position, thrower.Map);
        }
        /// <summary>
        /// Spawns one slow glow mote near cell c, offset up to size/2 on each axis; it is skipped
        /// when motes are not shown, low priority motes are saturated, or the offset point leaves
        /// the map.
        /// </summary>
        public static void ThrowFireGlow(IntVec3 c, Map map, float size)
        {
            var vector = c.ToVector3Shifted();
            if (!GenView.ShouldSpawnMotesAt(vector, map) || map.moteCounter.SaturatedLowPriority)
            {
                return;
            }
            // With size 6 from Tick, the glow lands up to 3 cells away on each axis.
            vector += size * new Vector3(Rand.Value - 0.5f, 0f, Rand.Value - 0.5f);
            if (!vector.InBounds(map))
            {
                return;
            }
            var moteThrown = (MoteThrown)ThingMaker.MakeThing(DubDef.Mote_FireGlowRocket);
            moteThrown.Scale = Rand.Range(4f, 6f) * size;
            moteThrown.rotationRate = Rand.Range(-3f, 3f);
            moteThrown.exactPosition = vector;
            moteThrown.SetVelocity(Rand.Range(0, 360), 0.12f);
            GenSpawn.Spawn(moteThrown, vector.ToIntVec3(), map);
        }
        /// <summary>
        /// Same checks as ThrowFireGlow but without a random offset and with a fixed scale equal to
        /// size.
        /// </summary>
        public void ThrowJetWash(Vector3 vector, Map map, float size)
        {
            if (!GenView.ShouldSpawnMotesAt(vector, map) || map.moteCounter.SaturatedLowPriority)
            {
                return;
            }
            if (!vector.InBounds(map))
            {
                return;
            }
            var moteThrown = (MoteThrown)ThingMaker.MakeThing(DubDef.Mote_JetWash);
            moteThrown.Scale = size;
            moteThrown.rotationRate = Rand.Range(-3f, 3f);
            moteThrown.exactPosition = vector;
            moteThrown.SetVelocity(Rand.Range(0, 360), 0.12f);
            GenSpawn.Spawn(moteThrown, vector.ToIntVec3(), map);
        }
        public void DamageCloseThings()
        {
            // Visits every cell in the radial pattern within 12 cells of the ship's Position, not
            // of GroundPosition.
            var num = GenRadial.NumCellsInRadius(12f);
            for (var i = 0; i < num; i++)
            {
                var intVec = Position + GenRadial.RadialPattern[i];
                if (intVec.InBounds(Map) && !CellImmuneToDamage(intVec))
                {
                    // Factor falls linearly with distance: 1 at the ship's cell, 0.6 at 1.5 cells
                    // and 0.2 at 3 cells.
                    var damageFactor = GenMath.LerpDouble(0f, 3f, 1f, 0.2f, intVec.DistanceTo(Position));
                    DoDamage(intVec, damageFactor);
                }
            }
        }
        /// <summary>
        /// With the default EnginePower of 0.35 this is 0.35 per hit before the factors.
        /// </summary>
        public virtual float BaseDamage => 1 * EnginePower;
        /// <summary>
        /// Applies tornado scratch damage from this ship to every thing in cell c, weighting the
        /// factor by the kind of thing.
        /// </summary>
        public void DoDamage(IntVec3 c, float damageFactor)
        {
            // The cell's things are copied first because damage can destroy a thing and change the
            // cell's live list while it is being walked.
            tmpThings.Clear();
            tmpThings.AddRange(c.GetThingList(Map));
            for (var i = 0; i < tmpThings.Count; i++)
            {
                switch (tmpThings[i].def.category)
                {
                    case ThingCategory.Pawn:
                        {
                            var pawn = (Pawn)tmpThings[i];
                            // Races with a health scale below 1 take proportionally less; a scale
                            // of 0.5 halves the factor.
                            if (pawn.RaceProps.baseHealthScale < 1)
                            {
                                damageFactor *= pawn.RaceProps.baseHealthScale;
                            }
                            if (pawn.RaceProps.Animal)
                            {
                                damageFactor *= 0.75f;
                            }
                            if (pawn.Downed)
                            {
                                damageFactor *= 0.2f;
                            }

                            break;
                        }
                    case ThingCategory.Item:
                        damageFactor *= 0.68f;
                        break;
                    case ThingCategory.Plant:
                        damageFactor *= 1.7f;
                        break;
                    case ThingCategory.Building:
                        damageFactor *= 0.8f;
                        break;
                }
                // Random rounding, floored at 1, means every hit deals at least 1 damage; a plant
                // at the ship's cell gets 0.35 × 1.7 = 0.595, so it still takes 1.
                var num = Mathf.Max((BaseDamage * damageFactor).RoundRandom(), 1);
                tmpThings[i].TakeDamage(new DamageInfo(DamageDefOf.TornadoScratch, num, 0f, 0f, this));
            }
            tmpThings.Clear();
        }
        /// <summary>
        /// Roofed cells are spared, as are cells whose building is natural rock or a wall with no
        /// faction.
        /// </summary>
        public bool CellImmuneToDamage(IntVec3 c)
        {
            if (c.Roofed(Map))
            {
                return true;
            }
            var edifice = c.GetEdifice(Map);
            return edifice != null && edifice.def.category == ThingCategory.Building &&
                   (edifice.def.building.isNaturalRock || (edifice.def == ThingDefOf.Wall && edifice.Faction == null));
        }

        /// <summary>
        /// Shared static scratch list, emptied before and after each DoDamage call.
        /// </summary>
        public static List<Thing> tmpThings = new List<Thing>();
    }
    [StaticConstructorOnStartup]
    public class ITab_ShipInventory : ITab_ContentsBase
    {
        private const float InteractivityDelay = 0.5f;
        public Action closeAction;
        public Thing HoverItem;
        public float scrollHeight;
        public string searchString;
        private static readonly Color FulfilledPrerequisiteColor = Color.green;
        private static readonly Color MissingPrerequisiteColor = Color.red;
        private static readonly Vector2 WinSize = new Vector2(1000f, 500f);
        /// <summary>
        /// StorageBox and ResourceDrop are tested first so their cargo is used before the general
        /// comp lookup; a ThingWithComps without a CompTransporter has no container to return.
        /// </summary>
        public override IList<Thing> container
        {
            get
            {
                if (SelThing is StorageBox box)
                {
                    return box.cargo.innerContainer;
                }
                if (SelThing is ResourceDrop drop)
                {
                    return drop.cargo.innerContainer;
                }
                if (SelThing is ThingWithComps comp)
                {
                    return comp.GetComp<CompTransporter>().innerContainer;
                }
                return Transporter.innerContainer;
            }
        }
        public Color screenFillColor = Color.clear;
        public Vector2 scrollPos = Vector2.zero;
        public ITab_ShipInventory()
        {
            size = WinSize;
            labelKey = "Inventory";
        }
        public override void OnOpen()
        {
            base.OnOpen();
            // HoverItem is reset only here, so the details panel keeps showing the last hovered
            // item until the tab is reopened.
            HoverItem = null;
        }
        /// <summary>
        /// Decides which items the middle list shows: pawns never, everything when the search is
        /// empty, otherwise items whose label or any directly held thing's label contains the
        /// search text, ignoring case.
        /// </summary>
        public bool Shist(Thing item)
        {
            if (item is Pawn)
            {
                return false;
            }
            if (searchString == "")
            {
                return true;
            }
            if (item.Label.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return item is IThingHolder holder && holder.GetDirectlyHeldThings().Any(x => x.Label.Contains(searchString, StringComparison.OrdinalIgnoreCase));
        }
        public CompTransporter Transporter => SelThing.TryGetComp<CompTransporter>();
        /// <summary>
        /// Interrupts every spawned pawn hauling a thing of the same def to this tab's transporter,
        /// so no pawn keeps carrying an item that is no longer wanted.
        /// </summary>
        private void EndJobForEveryoneHauling(TransferableOneWay t)
        {
            var allPawnsSpawned = SelThing.Map.mapPawns.AllPawnsSpawned;
            for (var i = 0; i < allPawnsSpawned.Count; i++)
            {
                if (allPawnsSpawned[i].CurJobDef == JobDefOf.HaulToTransporter)
                {
                    var jobDriver_HaulToTransporter = (JobDriver_HaulToTransporter)allPawnsSpawned[i].jobs.curDriver;
                    if (jobDriver_HaulToTransporter.Transporter == Transporter &&
                        jobDriver_HaulToTransporter.ThingToCarry != null &&
                        jobDriver_HaulToTransporter.ThingToCarry.def == t.ThingDef)
                    {
                        allPawnsSpawned[i].jobs.EndCurrentJob(JobCondition.InterruptForced);
                    }
                }
            }
        }
        /// <summary>
        /// Lowers the amount still to load by count, so 10 wanted minus 4 dropped leaves 6, and
        /// then cancels the matching hauls and pulls listed pawns out of their loading lord.
        /// </summary>
        private void OnDropToLoadThing(TransferableOneWay t, int count)
        {
            t.ForceTo(t.CountToTransfer - count);
            EndJobForEveryoneHauling(t);
            foreach (var thing in t.things)
            {
                if (thing is Pawn pawn)
                {
                    RemovePawnFromLoadLord(pawn);
                }
            }
        }
        private void RemovePawnFromLoadLord(Pawn pawn)
        {
            var lord = pawn.GetLord();
            // Only lords running the load and enter transporters job are notified; other lords
            // keep the pawn.
            if (lord != null && lord.LordJob is LordJob_LoadAndEnterTransporters)
            {
                lord.Notify_PawnLost(pawn, PawnLostCondition.ForcedByPlayerAction);
            }
        }
        public override void FillTab()
        {
            // The whole tab area moved down 20 units to leave a strip for the search field at the
            // top.
            var ds = new Rect(0f, 0f, WinSize.x, WinSize.y);
            ds.y += 20f;
            ds.height -= 20f;
            var rect4 = new Rect(20f, 5f, WinSize.x - 60, 20f);
            DubGUI.InputField("Search things", rect4, ref searchString, null, 999);
            var rect5 = ds.LeftPart(0.2f).ContractedBy(10f);
            // The left panel is drawn only when the selected thing has a CompTransporter.
            if (Transporter is { } comp)
            {
                GUI.BeginGroup(rect5);
                var num = 0f;
                Text.Font = GameFont.Small;
                var flag2 = false;
                Widgets.ListSeparator(ref num, rect5.width, "ItemsToLoad".Translate()); 
                if (comp.leftToLoad != null)
                {
                    for (var i = 0; i < comp.leftToLoad.Count; i++)
                    {
                        var t = comp.leftToLoad[i];
                        // Rows are shown only for entries that still want a positive count and
                        // still have things to take from.
                        if (t.CountToTransfer > 0 && t.HasAnyThing)
                        {
                            flag2 = true;
                            // The row callback passes the dropped amount to OnDropToLoadThing,
                            // reducing what the transporter still waits for.
                            DoThingRow(t.ThingDef, t.CountToTransfer, t.things, rect5.width, ref num, x => OnDropToLoadThing(t, x));
                        }
                    }
                }
                
                
                if (!flag2)
                {
                    Widgets.NoneLabel(ref num, rect5.width);
                }

             
                GUI.EndGroup();
            }
            // The right 80 percent is split in half: the left half is the item list, the right
            // half is the details panel.
            var transporterR = ds.RightPart(0.8f).LeftPart(0.5f).ContractedBy(10f);
            var ScrollRect = ds.RightPart(0.8f).RightPart(0.5f).ContractedBy(10f);
            Widgets.DrawMenuSection(transporterR);
            // The content height comes from the previous frame's rows, so the scroll range catches
            // up one frame after the list changes.
            var viewRect = new Rect(0f, 0f, transporterR.width - 16f, scrollHeight);
            Widgets.BeginScrollView(transporterR, ref scrollPos, viewRect);
            var rect8 = viewRect.ContractedBy(10f);
            GUI.BeginGroup(rect8);
            var rect9 = new Rect(0f, 0f, rect8.width, 30f);
            // The filtered list is copied before drawing so the rows do not iterate the container
            // directly.
            foreach (var item in container.Where(x => Shist(x)).ToList())
            {
                DoAreaRow(rect9, item);
                rect9.y = rect9.yMax + 1f;
            }
            // Measured after the last row, plus 50 units of space, for use by the next frame.
            scrollHeight = rect9.yMax + 50;
            GUI.EndGroup();
            Widgets.EndScrollView();
            Widgets.DrawMenuSection(ScrollRect);
            GUI.BeginGroup(ScrollRect);
            if (HoverItem != null)
            {
                var rect10 = new Rect(5f, 5f, ScrollRect.width, 35f);
                // A hovered storage box lists each thing in its cargo as an icon and label row;
                // any other item shows a single row.
                if (HoverItem is StorageBox box)
                {
                    foreach (var thing in box.cargo.innerContainer)
                    {
                        Widgets.DrawTextureFitted(rect10.LeftPart(0.2f), thing.GetInnerIfMinified().def.uiIcon, 1f);
                        Widgets.Label(rect10.RightPart(0.8f), thing.LabelCap);
                        rect10.y = rect10.yMax + 1f;
                    }
                }
                else
                {
                    Widgets.DrawTextureFitted(rect10.LeftPart(0.2f), HoverItem.GetInnerIfMinified().def.uiIcon, 1f);
                    Widgets.Label(rect10.RightPart(0.8f), HoverItem.LabelCap);
                }
            }

            GUI.EndGroup();
        }
        /// <summary>
        /// Draws one row: a square icon of row height, the label beside it, and in the right 30
        /// percent two buttons for storing and removing.
        /// </summary>
        private void DoAreaRow(Rect rect, Thing rod)
        {
            rect = rect.ContractedBy(4f);
            if (Mouse.IsOver(rect))
            {
                HoverItem = rod;
                GUI.color = Color.grey;
                Widgets.DrawHighlight(rect);
                GUI.color = Color.white;
            }

            Text.Font = GameFont.Small;
            var rect2 = rect.LeftPart(0.65f);
            // Squares the icon area by making its width equal to the row height.
            rect2.width = rect2.height;
            Widgets.ThingIcon(rect2, rod);
            rect2 = rect.LeftPart(0.65f);
            rect2.width -= rect2.height;
            rect2.x += rect2.height;
            Widgets.Label(rect2.RightPart(0.85f), rod.LabelCap);
            var rect3 = rect.RightPart(0.3f);
            Text.WordWrap = false;
            Text.Font = GameFont.Tiny;
            
            DoAreaSelector(rect3.LeftHalf(), rod, false);
            DoAreaSelector(rect3.RightHalf(), rod, true);
            Text.Font = GameFont.Small;
            Text.WordWrap = true;
        }
        /// <summary>
        /// Adds the remove from storage designation when marked and none exists, deletes it when
        /// unmarked; marked with an existing designation changes nothing.
        /// </summary>
        public static void ToggleDesignation(Thing storedThing, bool marked)
        {
            var designation = storedThing.MapHeld.designationManager.DesignationOn(storedThing, DubDef.RemoveFromStorage);
            if (marked && designation == null)
            {
                storedThing.MapHeld.designationManager.AddDesignation(new Designation(storedThing, DubDef.RemoveFromStorage));
                return;
            }
            if (!marked)
            {
                designation?.Delete();
            }
        }
        /// <summary>
        /// Draws one half of the store or remove toggle; the half matching the item's current
        /// designation state is boxed, and only the other half can be clicked.
        /// </summary>
        private void DoAreaSelector(Rect rect, Thing storedThing, bool selection)
        {
            // True when the item is already marked for removal.
            var b = storedThing.MapHeld.designationManager.DesignationOn(storedThing, DubDef.RemoveFromStorage) != null;
            GUI.DrawTexture(rect, selection ? GraphicsCache.red : GraphicsCache.grey);
            Text.Anchor = TextAnchor.MiddleLeft;
            var label = selection ? "RemoveItem".Translate() : "StoreItem".Translate();
            var rect2 = rect;
            rect2.xMin += 3f;
            rect2.yMin += 2f;
            Widgets.Label(rect2, label);
            if (b == selection)
            {
                Widgets.DrawBox(rect, 2);
            }

            if (b != selection)
            {
                // Checks that the left button is held rather than just pressed, so dragging across
                // rows flips each item the cursor passes.
                if (Input.GetMouseButton(0))
                {
                    if (Event.current.isMouse)
                    {
                        if (Mouse.IsOver(rect))
                        {
                            ToggleDesignation(storedThing, selection);
                            SoundDefOf.Designate_DragStandard_Changed.PlayOneShotOnCamera();
                        }
                    }
                }
            }
            Text.Anchor = TextAnchor.UpperLeft;
        }

    }

    [StaticConstructorOnStartup]
    public class ITab_ShipCrew : ITab
    {
    
        public IThingHolder container;
        public Thing HoverItem;
        public float scrollHeight;
        public string searchString;
        private static readonly Vector2 WinSize = new Vector2(950f, 500f);
        public Vector2 scrollPos = Vector2.zero;
        public ITab_ShipCrew()
        {
            size = WinSize;
            labelKey = "Crew";
        }
        /// <summary>
        /// Filters crew rows: an empty search shows all, otherwise a pawn matches on its own label
        /// or the label of anything it directly holds, ignoring case.
        /// </summary>
        public bool Shist(Thing item)
        {
            if (searchString == string.Empty)
            {
                return true;
            }
            if (item.Label.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return item is IThingHolder holder && holder.GetDirectlyHeldThings().Any(x => x.Label.Contains(searchString, StringComparison.OrdinalIgnoreCase));
        }
        public override void FillTab()
        {
            // The holder is chosen anew on every draw with the same priority as the inventory tab:
            // storage box cargo, then resource drop cargo, then the transporter comp.
            if (SelThing is StorageBox box)
            {
                container = box.cargo;
            }
            else if (SelThing is ResourceDrop drop)
            {
                container = drop.cargo;
            }
            else if (SelThing is ThingWithComps comp)
            {
                var transporter = comp.GetComp<CompTransporter>();
                container = transporter;
            }
            var main = new Rect(0f, 0f, WinSize.x, WinSize.y);
            main.y += 20f;
            main.height -= 20f;
            var rect4 = new Rect(20f, 5f, WinSize.x - 60, 20f);
            DubGUI.InputField("Search crew", rect4, ref searchString, null, 999);
            var transporterR = main.LeftPart(0.5f).ContractedBy(10f);
            var ScrollRect = main.RightPart(0.5f).ContractedBy(10f);
            Widgets.DrawMenuSection(transporterR);
            var viewRect = new Rect(0f, 0f, transporterR.width - 16f, scrollHeight);
            Widgets.BeginScrollView(transporterR, ref scrollPos, viewRect);
            var rect8 = viewRect.ContractedBy(10f);
            GUI.BeginGroup(rect8);
            var rect9 = new Rect(0f, 0f, rect8.width, 30f);
            if (container != null)
            {
                // Only pawns are listed; other held things never appear in this tab.
                foreach (var item in container.GetDirectlyHeldThings().OfType<Pawn>().Where(Shist).ToList())
                {
                    DoAreaRow(rect9, item);
                    rect9.y = rect9.yMax + 1f;
                }
            }

            // As in the inventory tab, the scroll height measured now is used on the next frame.
            scrollHeight = rect9.yMax + 50;
            GUI.EndGroup();
            Widgets.EndScrollView();
            Widgets.DrawMenuSection(ScrollRect);
            GUI.BeginGroup(ScrollRect);
            if (HoverItem != null)
            {
                if (HoverItem is Pawn pawn)
                {
                    var rect10 = new Rect(5f, 5f, ScrollRect.width, 35f);
                    // One label and a fill bar per need, the bar showing the need's current level
                    // as a fraction.
                    foreach (var need in pawn.needs.AllNeeds)
                    {
                        Widgets.Label(rect10.LeftPart(0.5f), need.LabelCap);
                        Widgets.FillableBar(rect10.RightPart(0.5f), need.CurLevelPercentage);
                        rect10.y = rect10.yMax + 1f;
                    }
                }
            }

            GUI.EndGroup();
        }
        private void DoAreaRow(Rect rect, Thing rod)
        {
            rect = rect.ContractedBy(4f);
            if (Mouse.IsOver(rect))
            {
                HoverItem = rod;
                GUI.color = Color.grey;
                Widgets.DrawHighlight(rect);
                GUI.color = Color.white;
            }

            Text.Font = GameFont.Small;
            var rect2 = rect.LeftPart(0.65f);
            rect2.width = rect2.height;
            Widgets.ThingIcon(rect2, rod);
            rect2 = rect.LeftPart(0.65f);
            rect2.width -= rect2.height;
            rect2.x += rect2.height;
            Widgets.Label(rect2.RightPart(0.85f), rod.LabelCap);
            var rect3 = rect.RightPart(0.3f);
            Text.WordWrap = false;
            Text.Font = GameFont.Tiny;
            DoAreaSelector(rect3, rod);
            Text.Font = GameFont.Small;
            Text.WordWrap = true;
        }

        /// <summary>
        /// Draws a disembark button over the whole right part of the row; a click drops the pawn
        /// near its holder.
        /// </summary>
        private void DoAreaSelector(Rect rect, Thing storedThing)
        {
            GUI.DrawTexture(rect, GraphicsCache.red);
            Text.Anchor = TextAnchor.MiddleLeft;
            var label ="Disembark".Translate() ;
            var rect2 = rect;
            rect2.xMin += 3f;
            rect2.yMin += 2f;
            Widgets.Label(rect2, label);
            if (Widgets.ButtonInvisible(rect, true))
            {
                // The hover is cleared before the drop so the needs panel stops showing a pawn
                // that has left the holder.
                HoverItem = null;
                container.GetDirectlyHeldThings().TryDrop(storedThing, ThingPlaceMode.Near, out _);
            }
            Text.Anchor = TextAnchor.UpperLeft;
        }

    }
    /// <summary>
    /// Thrown mote that holds still at age zero for a number of ticks before it starts moving and
    /// fading.
    /// </summary>
    public class Mote_Delayed : MoteThrown
    {
        public int Delay;
        public override void Tick()
        {
            // With Delay 3 the mote waits through Delay values 3, 2, 1 and 0, four ticks, and
            // starts normal ticking on the fifth.
            if (Delay < 0)
            {
                base.Tick();
            }
            else
            {
                // Spawn time is moved to now on every waiting tick, so the mote's age does not
                // grow until the delay ends.
                spawnTick = Find.TickManager.TicksGame;
                spawnRealTime = Time.realtimeSinceStartup;
                Delay--;
            }
        }
    }
}
