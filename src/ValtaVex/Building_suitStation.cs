/*
 * Runs a locker that stores one EVA suit, refills it while powered and lets a colonist start or
 * end EVA there. The suit lives in a ThingOwner container that EVAsuit reads on demand. Tick
 * charges the suit's battery every tick and tops up oxygen and pressure from the station's gas
 * pipe grid every 60 ticks. Power and gas pipe comps are cached in SpawnSetup and storage settings
 * are built in PostMake, so Tick, Working, gasGridID and the storage members depend on those
 * having run. Gizmos set the saved HAB area, EVA area and auto rest flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Verse;
using Verse.Sound;
using RimWorld;

using Verse.AI;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Building_suitStation : Building, IAssignableBuilding, IStoreSettingsParent, IThingHolder
    {
        /// <summary>
        /// The one colonist assigned to the station; null when no one is assigned.
        /// </summary>
        public Pawn assignedPawn;

        /// <summary>
        /// Toggled by the Auto Rest gizmo and saved with the station.
        /// </summary>
        public bool autoRest;

        /// <summary>
        /// Holds the stored suit; it is created with the station as owner and deep-saved in
        /// ExposeData.
        /// </summary>
        protected ThingOwner container;

        /// <summary>
        /// Set through the EVA gizmo; null is shown as Unrestricted.
        /// </summary>
        public Area EVAarea;

        public CompPipe gaspipe;

        /// <summary>
        /// Either picked from the area list or built from the station's room by the Make Hab Area
        /// gizmo.
        /// </summary>
        public Area HABarea;

        public CompPowerTrader poowa;

        public StorageSettings storageSettings;

        /// <summary>
        /// The container exists from construction, before any spawn or load.
        /// </summary>
        public Building_suitStation()
        {
            container = new ThingOwner<Thing>(this);
        }

        /// <summary>
        /// True only when a suit is stored and its battery is above 25 percent; exactly 25 percent
        /// counts as not charged.
        /// </summary>
        public bool Charged()
        {
            if (EVAsuit == null) return false;
            return EVAsuit.Battery.ChargePct > 0.25f;
        }

        public bool Working
        {
            get
            {
                return poowa.PowerOn && !this.IsBrokenDown();
            }
        }

        /// <summary>
        /// ID of the grid the gas pipe belongs to, used to pull gas and to find tanks.
        /// </summary>
        public int gasGridID
        {
            get
            {
                return gaspipe.GridID;
            }
        }

        /// <summary>
        /// Returns the first EVA suit in the container, or null if there is none; it is recomputed
        /// on each read.
        /// </summary>
        public Apparel_EVAsuit EVAsuit
        {
            get
            {
                return (from t in GetDirectlyHeldThings().OfType<Apparel_EVAsuit>()
                        select t).FirstOrDefault<Apparel_EVAsuit>();
            }
        }

        /// <summary>
        /// Shows the empty-locker graphic whenever no suit is stored.
        /// </summary>
        public override Graphic Graphic
        {
            get
            {
                if (EVAsuit == null)
                {
                    return GraphicsCache.suitChargeEmpty;
                }
                return base.Graphic;
            }
        }

        /// <summary>
        /// Replaces any previous pawn, matching MaxAssignedPawnsCount of 1.
        /// </summary>
        public void TryAssignPawn(Pawn pawn)
        {
            assignedPawn = pawn;
        }

        /// <summary>
        /// Clears the assignment only if the given pawn is the one assigned.
        /// </summary>
        public void TryUnassignPawn(Pawn pawn)
        {
            if (assignedPawn == pawn) assignedPawn = null;
        }

        public IEnumerable<Pawn> AssigningCandidates
        {
            get
            {
                return Map.mapPawns.FreeColonistsSpawned;
            }
        }

        public IEnumerable<Pawn> AssignedPawns
        {
            get
            {
                // Yields zero or one pawn.
                if (assignedPawn != null)
                {
                    yield return assignedPawn;
                }
            }
        }

        public int MaxAssignedPawnsCount
        {
            get
            {
                return 1;
            }
        }

        public bool StorageTabVisible
        {
            get
            {
                return true;
            }
        }

        public StorageSettings GetStoreSettings()
        {
            return storageSettings;
        }

        /// <summary>
        /// The def's fixed storage settings bound what the player's own settings can allow.
        /// </summary>
        public StorageSettings GetParentStoreSettings()
        {
            return def.building.fixedStorageSettings;
        }

        public ThingOwner GetDirectlyHeldThings()
        {
            return container;
        }

        public void GetChildHolders(List<IThingHolder> outChildren)
        {
            ThingOwnerUtility.AppendThingHoldersFromThings(outChildren, GetDirectlyHeldThings());
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            poowa = base.GetComp<CompPowerTrader>();
            // Takes the first pipe comp in gas mode; pipes of other modes on the station are
            // ignored here.
            gaspipe = GetComps<CompPipe>().FirstOrDefault<CompPipe>(delegate (CompPipe p)
            {
                return p.mode == PipeType.Gas;
            });
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Passes the station as the owner argument when the ThingOwner is built during
            // loading.
            Scribe_Deep.Look<ThingOwner>(ref container, "container", new object[]
            {
                this
            });
            // Areas and the pawn are saved as references, so they resolve to objects saved
            // elsewhere in the game.
            Scribe_References.Look<Area>(ref HABarea, "HABarea", false);
            Scribe_References.Look<Area>(ref EVAarea, "EVAarea", false);
            Scribe_References.Look<Pawn>(ref assignedPawn, "assignedPawn", false);
            Scribe_Values.Look<bool>(ref autoRest, "autoRest", false, false);
            Scribe_Deep.Look<StorageSettings>(ref storageSettings, "storageSettings", new object[]
            {
                this
            });
        }

        public override void Tick()
        {
            base.Tick();
            // With power off, nothing is refilled or charged, and the power output last set stays
            // unchanged.
            if (poowa.PowerOn)
            {
                Apparel_EVAsuit eVAsuit = EVAsuit;
                // IsHashIntervalTick(60) spreads stations across the 60-tick cycle by thing ID.
                if (this.IsHashIntervalTick(60) && eVAsuit != null)
                {
                    eVAsuit.MAG = 0f;
                    // Oxygen is pulled toward MaxO2 and pressure toward 1000, each only while it
                    // is below its cap.
                    if (eVAsuit.o2 < eVAsuit.MaxO2)
                    {
                        SiphonWokers.PullGas(gaspipe, 0, ref eVAsuit.o2, eVAsuit.MaxO2, gasGridID, Map, 100f);
                    }
                    if (eVAsuit.pressure < 1000f)
                    {
                        SiphonWokers.PullGas(gaspipe, 2, ref eVAsuit.pressure, 1000f, gasGridID, Map, 50f);
                    }
                }
                if (eVAsuit != null)
                {
                    // Charging adds 90 W worth of energy per tick, which is 90 watt-days over an
                    // in-game day of 60,000 ticks, while the station draws 100 W. A full suit or
                    // an empty locker drops the draw to 10 W.
                    if (eVAsuit.Battery.StoredEnergy < eVAsuit.Battery.Props.storedEnergyMax)
                    {
                        eVAsuit.Battery.AddEnergy(90f * CompPower.WattsToWattDaysPerTick);
                        poowa.PowerOutput = -100f;
                        return;
                    }
                    poowa.PowerOutput = -10f;
                    return;
                }
                poowa.PowerOutput = -10f;
            }
        }

        public override string GetInspectString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(base.GetInspectString());
            if (assignedPawn != null)
            {
                stringBuilder.AppendLine();
                stringBuilder.Append("AssignedColonist".Translate());
                stringBuilder.Append(": ");
                stringBuilder.Append(assignedPawn.LabelCap);
            }
            // Trims trailing newlines so that an empty base string leaves no blank lines.
            return stringBuilder.ToString().TrimEndNewlines();
        }

        /// <summary>
        /// Storage settings are created once when the building is made and copied from the def
        /// defaults when these exist; ExposeData restores them on load.
        /// </summary>
        public override void PostMake()
        {
            base.PostMake();
            storageSettings = new StorageSettings(this);
            if (def.building.defaultStorageSettings != null)
            {
                storageSettings.CopyFrom(def.building.defaultStorageSettings);
            }
        }

        /// <summary>
        /// Needs power and any colonist building on the same gas grid whose storage tank reports
        /// percent(0) above zero; it does not matter which tank matches.
        /// </summary>
        public bool canRefuelSuit()
        {
            if (!poowa.PowerOn) return false;
            CompStorageTank compTank = Map.listerBuildings.allBuildingsColonist
                .Where(x => x.GetComps<CompPipe>().Any(p => p.GridID == gasGridID))
                .Select(x => x.GetComp<CompStorageTank>()).Where(x => x != null && x.percent(0) > 0).FirstOrDefault();
            if (compTank == null) return false;
            return true;
        }

        /// <summary>
        /// Adds the base options first, stops silently if the pawn can't reserve the station, and
        /// offers only a disabled option if the pawn can't reach the interaction cell.
        /// </summary>
        public override IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn)
        {
            foreach (FloatMenuOption floatMenuOption in base.GetFloatMenuOptions(selPawn))
            {
                yield return floatMenuOption;
            }
            if (!Map.reservationManager.CanReserve(selPawn, this))
            {
                yield break;
            }
            if (!selPawn.CanReach(this, PathEndMode.InteractionCell, Danger.Deadly))
            {
                FloatMenuOption item = new FloatMenuOption("CannotUseNoPath".Translate(), null);
                yield return item;
                yield break;
            }
            outfitStatus pawnStatus = EVAUtil.pawnStatus(selPawn);
            outfitStatus lockerStatus = EVAUtil.lockerStatus(this);
            // The locker and pawn statuses choose the option. Both full gives a disabled note and
            // both empty gives nothing. An empty locker with a suited pawn gives End EVA, and a
            // full locker with an unsuited pawn gives Start EVA. Any other pair adds nothing.
            if (lockerStatus == outfitStatus.Full && pawnStatus == outfitStatus.Full)
            {
                yield return new FloatMenuOption("Already in use", null);
                yield break;
            }
            if (lockerStatus == outfitStatus.Empty && pawnStatus == outfitStatus.Empty)
            {
                yield break;
            }
            if (lockerStatus == outfitStatus.Empty && pawnStatus == outfitStatus.Full)
            {
                // Queues the same endEVA job as below; only the label differs when the pawn's time
                // assignment is EVA.
                if (selPawn.GetTimeAssignment() == DubDef.EVA)
                {
                    yield return new FloatMenuOption("End EVA (Time Assignment currently EVA)", delegate
                    {
                        Job job = new Job(DefDatabase<JobDef>.GetNamed("endEVA"), this);
                        selPawn.jobs.TryTakeOrderedJob(job, JobTag.Misc);
                    });
                    yield break;
                }
                yield return new FloatMenuOption("End EVA", delegate
                {
                    Job job = new Job(DefDatabase<JobDef>.GetNamed("endEVA"), this);
                    selPawn.jobs.TryTakeOrderedJob(job, JobTag.Misc);
                });
                yield break;
            }
            else if (lockerStatus == outfitStatus.Full && pawnStatus == outfitStatus.Empty)
            {
                yield return new FloatMenuOption("Start EVA", delegate
                {
                    Job job = new Job(DefDatabase<JobDef>.GetNamed("startEVA"), this);
                    selPawn.jobs.TryTakeOrderedJob(job, JobTag.Misc);
                });
                yield break;
            }
            yield break;
        }

        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (Gizmo gizmo in base.GetGizmos())
            {
                yield return gizmo;
            }
            // The suit gizmo appears only when this station is the sole selection.
            if (Find.Selector.NumSelected == 1)
            {
                evaGizmo evaGizmo = new evaGizmo();
                evaGizmo.suit = EVAsuit;
                yield return evaGizmo;
            }
            yield return new Command_Action
            {
                action = delegate
                {
                    SoundDefOf.Click.PlayOneShotOnCamera();
                    // Flips the saved flag; the label reads "Auto Rest" while it is on.
                    autoRest = !autoRest;
                },
                defaultLabel = (autoRest ? "Auto Rest" : "AT"),
                defaultDesc = "Unequip before resting",
                hotKey = KeyBindingDefOf.Misc1,
                icon = ContentFinder<Texture2D>.Get("UI/suitStation", true)
            };
            yield return new Command_Action
            {
                action = delegate
                {
                    SoundDefOf.Click.PlayOneShotOnCamera();
                    Area_Allowed area_Home;
                    // Builds a new allowed area from every cell of the station's room; nothing is
                    // made when the map already holds the most allowed areas.
                    if (!Map.areaManager.TryMakeNewAllowed(out area_Home)) return;
                    foreach (IntVec3 cell in base.Position.GetRoom(Map).Cells)
                    {
                        area_Home[Map.cellIndices.CellToIndex(cell)] = true;
                    }
                    // If another area already has the same active cells in the same order, the new
                    // area is deleted and that area is assigned instead, so repeated clicks don't
                    // pile up identical areas.
                    foreach (Area foreeach in Map.areaManager.AllAreas)
                    {
                        if (foreeach != area_Home && Enumerable.SequenceEqual(foreeach.ActiveCells,
                            area_Home.ActiveCells))
                        {
                            area_Home.Delete();
                            HABarea = foreeach;
                            return;
                        }
                    }
                    HABarea = area_Home;
                },
                hotKey = KeyBindingDefOf.Misc2,
                defaultDesc = "Make a Hab Area from this room and assign it",
                icon = ContentFinder<Texture2D>.Get("UI/HABArea", true),
                defaultLabel = "Make Hab Area"
            };

            yield return new Command_Action
            {
                action = delegate
                {
                    // Lists the allowed areas; the one picked becomes HABarea.
                    AreaUtility.MakeAllowedAreaListFloatMenu(delegate (Area a)
                    {
                        SoundDefOf.Click.PlayOneShotOnCamera();
                        HABarea = a;
                    }, true, true, Map);
                },
                defaultLabel = "HAB " + ((HABarea == null) ? "Unrestricted" : HABarea.AreaAllowedLabel_Area()),
                defaultDesc = "Set HAB Area",
                hotKey = KeyBindingDefOf.Misc3,
                icon = ContentFinder<Texture2D>.Get("UI/HABArea", true)
            };

            yield return new Command_Action
            {
                action = delegate
                {
                    // Same menu, but the pick becomes EVAarea.
                    AreaUtility.MakeAllowedAreaListFloatMenu(delegate (Area a)
                    {
                        SoundDefOf.Click.PlayOneShotOnCamera();
                        EVAarea = a;
                    }, true, true, Map);
                },
                defaultLabel = "EVA " + ((EVAarea == null) ? "Unrestricted" : EVAarea.AreaAllowedLabel_Area()),
                defaultDesc = "Set EVA Area",
                hotKey = KeyBindingDefOf.Misc4,
                icon = ContentFinder<Texture2D>.Get("UI/EVAArea", true)
            };
        }

        private static readonly Material black = SolidColorMaterials.SimpleSolidColorMaterial(new Color32(54, 44, 40, byte.MaxValue));

        private static readonly Vector2 BarSize = new Vector2(0.8f, 0.15f);
    }
}
