/*
 * Keeps one connected pipe network: InitNet sorts the components of every thing in PipedThings
 * into per-kind lists, and Tick rebuilds those lists when dirty is set and then, unless slave is
 * set, recomputes the heating, cooling and water capacity ratios from them. Callers then draw on
 * the lists through the Pull and Push methods, which take water from towers, take heat from hot
 * water tanks and hand sewage to handlers. AllTileNets gathers every net on the maps that share a
 * world tile, so several maps on one tile can be viewed together. A component is added to every
 * list whose type it matches, so one comp can sit in several lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;
using Verse.AI;
using ElveRia;
using RenlaLix;
using DubCore;

namespace RenlaLix
{
	/// <summary>
	/// One network of connected pipes; its lists are only current after InitNet has run, which Tick
	/// does whenever dirty is set.
	/// </summary>
	public class PlumbingNet
	{
        public int NetType;
        public int NetID;
        /// <summary>
        /// When true, Tick still rebuilds the lists but skips the heating, aircon and water
        /// updates, so the capacity fields keep their old values.
        /// </summary>
        public bool slave;

        /// <summary>
        /// Ratios from 0 to 1, recomputed each non-slave Tick by TickHeating and TickAircon.
        /// </summary>
        public float HeatingCap;
        public float CoolingCap;

        /// <summary>
        /// Sums behind HeatingCap, refreshed by TickHeating from the current Boilers and HeatStores
        /// lists.
        /// </summary>
        public float BoilerCapacitySum;
        public float HeatStoreCapacitySum;

        public float OutdoorUnitCapacitySum;
        public float IndoorUnitCapacitySum;

        /// <summary>
        /// Ratio from 0 to 1 of pumping capacity to groundwater capacity, set in TickWater.
        /// </summary>
        public float WaterCap;
        public float GroundWaterCapacitySum;
        public float PumpingCapacitySum;

        /// <summary>
        /// Amount per tower per tick, worked out in TickWater from the smaller of the groundwater
        /// and pumping sums.
        /// </summary>
        public float WaterPumpedPerTick;
        /// <summary>
        /// Flattens the PipeNets of every DBHComps entry whose map lies on Tile; the query is lazy,
        /// so it reads the comps as they stand when it is enumerated.
        /// </summary>
        public static IEnumerable<PlumbingNet> AllTileNets(int Tile)
        {
            return from x in HygienePipeMapComp.DBHComps where x.Value.map.Tile == Tile select x.Value.PipeNets into nets from net in nets select net;
        }

        public MapComponent_Hygiene MapComp;
        public HygienePipeMapComp PipeComp;
        /// <summary>
        /// Setting this makes the next Tick call InitNet before any capacity is computed.
        /// </summary>
        public bool dirty;
        /// <summary>
        /// Source set for InitNet; being a HashSet, a thing is sorted only once however often it is
        /// added.
        /// </summary>
        public HashSet<ThingWithComps> PipedThings = new HashSet<ThingWithComps>();
        /// <summary>
        /// Cells of this net; the pipe overlay reads them to draw nets that belong to other maps on
        /// the same tile.
        /// </summary>
        public HashSet<IntVec3> cells = new HashSet<IntVec3>();
        public int IP = -1;

        /// <summary>
        /// Clears every member list and refills it from PipedThings; MapComp has to be set first
        /// because PipeComp is copied from it.
        /// </summary>
        public void InitNet()
        {
            PipeComp = MapComp.PipeComp;
            WaterUsers.Clear();
            Pipes.Clear();
            Boilers.Clear();
            Radiators.Clear();
            HeatStores.Clear();

            Airvents.Clear();
            Aircons.Clear();

            Filters.Clear();

            WaterWells.Clear();
            WaterPumps.Clear();
            WaterTowers.Clear();

            thermostats.Clear();

            Toilets.Clear();
            HotWaterTanks.Clear();
            Sewers.Clear();
            foreach (ThingWithComps apipe in PipedThings)
            { 
                // A Building_Pipe adds all its CompPipe entries, so a pipe with several pipe comps
                // appears several times in Pipes.
                if (apipe is Building_Pipe)
                {
                    this.Pipes.AddRange(apipe.GetComps<CompPipe>());
                }

                if (apipe is Building_AssignableFixture asfix && asfix.fixture == FixtureType.Toilet) Toilets.Add(asfix);
                
                foreach (ThingComp comp in apipe.AllComps)
                {
                    if (comp is CompWaterTrader wat)
                    {
                        WaterUsers.Add(wat);
                    }
                    if (comp is CompBoiler boil)
                    {
                        Boilers.Add(boil);
                    }
                    if (comp is CompRadiator rad)
                    {
                        Radiators.Add(rad);
                    }
                    if (comp is HeatStore hs)
                    {
                        HeatStores.Add(hs);
                        // A running-water store goes into both HeatStores and HotWaterTanks.
                        if (hs.ForRunningWater) HotWaterTanks.Add(hs);
                    }

                    if (comp is CompAirconIndoorUnit air)
                    {
                        Airvents.Add(air);
                    }

                    if (comp is CompAirconBaseUnit aCon)
                    {
                        Aircons.Add(aCon);
                    }
                    if (comp is CompWaterFiltration waterFiltration)
                    {
                        Filters.Add(waterFiltration);
                    }
                    if (comp is CompWaterInlet wInlet)
                    {
                        WaterWells.Add(wInlet);
                    }
                    if (comp is CompWaterPumpingStation wPumpingStation)
                    {
                        WaterPumps.Add(wPumpingStation);
                    }
                    if (comp is CompWaterStorage wStorage)
                    {
                        WaterTowers.Add(wStorage);
                    }
                    if (comp is CompThermostat thermostat)
                    {
                        thermostats.Add(thermostat);
                    }
                    if (comp is CompSewageHandler sewageHandler)
                    {
                        this.Sewers.Add(sewageHandler);
                    }
                }
            }
            // Highest priority first; PushSewage still works out the top priority on its own.
            Sewers = Sewers.OrderByDescending(x => x.Props.priority).ToList();
        }
        public bool HasFilter
        {
            get
            {
                // False when there are no filters or none is working right now.
                return Filters.Any((x) => x.WorkingNow);
            }
        }
        public float WaterStorage
        {
            get
            {
                return WaterTowers.Sum(x => x.WaterStorage);
            }
        }

        /// <summary>
        /// Returns false with no tanks; if any tank is thermostat controlled, returns true only
        /// when a controlled tank is LowCap; otherwise returns true. For example, one controlled
        /// tank that is not LowCap plus one uncontrolled tank gives false.
        /// </summary>
        public bool HotWaterBingo()
        {
            // no tanks
            if (HotWaterTanks.NullOrEmpty())
            {
                return false;
            }

            if (HotWaterTanks.Any((HeatStore x) => x.ThermostatControlled))
            {
                if (HotWaterTanks.Any((HeatStore x) => x.ThermostatControlled && x.LowCap))
                {
                    return true;
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns true when there are neither thermostats nor tanks, or no thermostats and no
        /// controlled tank; otherwise returns true only if some thermostat requests heating. No
        /// thermostats plus a controlled tank reaches the last check on an empty list and gives
        /// false.
        /// </summary>
        public bool ThermostatBingo()
        {
            if (thermostats.NullOrEmpty() && HotWaterTanks.NullOrEmpty())
            {
                return true;
            }
            if (thermostats.NullOrEmpty())
            {
                if (HotWaterTanks.Any((HeatStore x) => x.ThermostatControlled) is false)
                {
                    return true;
                }
            }
            if (thermostats.Any((CompThermostat x) => x.RequestHeating))
            {
                return true;
            }
            return false;
        }
        public bool IsNetContaminated()
        {
            // True as soon as any tower holds contaminated water, whatever the others hold.
            return this.WaterTowers.Any((CompWaterStorage x) => x.WaterQuality == ContaminationLevel.Contaminated);
        }
        /// <summary>
        /// A scratch list shared by every net, filled and cleared within each PullWater call.
        /// </summary>
        private static List<CompWaterStorage> shuffledWaterStorage = new List<CompWaterStorage>();

        /// <summary>
        /// All or nothing: returns false and takes nothing when the amount is not positive, there
        /// are no towers, or the total stored is short; otherwise it drains towers in random order
        /// until the amount is met.
        /// </summary>
        public bool PullWater(float waterUsed, out ContaminationLevel contam)
        {
            contam = ContaminationLevel.Treated;
            if (waterUsed <= 0f || this.WaterTowers.Any() is false)
            {
                return false;
            }
            if (this.WaterTowers.Sum(x => x.WaterStorage) < waterUsed)
            {
                return false;
            }
            
            float num = waterUsed;
            shuffledWaterStorage.Clear();
            shuffledWaterStorage.AddRange(this.WaterTowers);
            shuffledWaterStorage.Shuffle();
            foreach (CompWaterStorage compWaterStorage in shuffledWaterStorage)
            {
                // Keeps the highest-valued contamination level seen, but only among towers reached
                // before the loop breaks. If the first tower covers the whole amount, the others
                // are not checked.
                if ((int)compWaterStorage.WaterQuality > (int)contam)
                {
                    contam = compWaterStorage.WaterQuality;
                }
                // Example: 10 needed from towers holding 6 and 8 in that shuffled order, so the
                // first gives 6 and the second gives 4.
                float num2 = Mathf.Min(compWaterStorage.WaterStorage, num);
                compWaterStorage.WaterStorage -= num2;
                if (float.IsNaN(compWaterStorage.WaterStorage)) { compWaterStorage.WaterStorage = 0f; Log.Error("NaN on WaterStorage in PullWater"); }
                num -= num2;
                if (num <= 0f)
                {
                    break;
                }
            }
            shuffledWaterStorage.Clear();
            return true;
        }

        public bool PullHotWater(float heatUsedPerTick)
        {
            // The heat is scaled by the mod option before it is split.
            heatUsedPerTick *= ModOption.WaterHeatingRate.Val;
            List<HeatStore> list = HotWaterTanks.Where((HeatStore x) => x.HeaterTemp > 0f).ToList();
            if (list.NullOrEmpty() == false)
            {
                // The heat is split evenly over the tanks that still have heat; with a rate of 1,
                // 6 heat over 3 warm tanks takes 2 from each. A tank holding less than its share
                // drops to 0, and the rest of its share is not passed to other tanks.
                float num = heatUsedPerTick / (float)list.Count;
                foreach (HeatStore t in list)
                {
                    t.HeaterTemp = Mathf.Max(t.HeaterTemp - num, (0f));
                }
                return true;
            }
            // Returns false when no tank has HeaterTemp above zero.
            return false;
        }

        /// <summary>
        /// Returns the water it could not store. In each round it gives every tower with space an
        /// equal share, capped at the smallest free space. If the remaining space is less than what
        /// is left, it stores nothing more and returns the remainder.
        /// </summary>
        public float PushWater(float water)
        {
            List<CompWaterStorage> list = this.WaterTowers.Where((CompWaterStorage x) => x.space > 0f).ToList();
            if (list.NullOrEmpty())
            {
                return water;
            }
            float num = water;
            int num2 = 0;
            while (num > 0f)
            {
                num2++;
                // Drops towers that filled up in the previous round.
                list.RemoveAll((CompWaterStorage x) => x.space <= 0f);
                if (list.NullOrEmpty() || list.Sum(x => x.space) < num)
                {
                    return num;
                }
                // Example: 9 water, spaces 2, 5 and 10. Round one gives min(3, 2)=2 to each tower,
                // leaving 3. Round two gives the two open towers min(1.5, 3)=1.5 each, leaving 0.
                float num3 = num / (float)list.Count;
                float num4 = list.Min(x => x.space);
                float num5 = Mathf.Min(num3, num4);
                foreach (CompWaterStorage thing in list)
                {
                    thing.WaterStorage += num5;
                    if (float.IsNaN(thing.WaterStorage)) { thing.WaterStorage = 0f; Log.Error("NaN on WaterStorage in PushWater"); }
                    num -= num5;
                }
                // A guard that gives up after 1000 rounds with a warning and returns whatever is
                // still unplaced.
                if (num2 > 1000)
                {
                    Log.Warning(("too many tries"));
                    return num;
                }
            }
            return num;
        }

        public bool PushSewage(float sewageUsedPerTick)
        {
            // Hoppers and septic tanks
            if (Sewers.Any((CompSewageHandler x) => x.Blocked == false) is false)
            {
                return false;
            }

            // Only unblocked handlers at the highest priority get sewage, so lower priorities
            // receive nothing while any top-priority handler is open.
            int maxPrio = Sewers.Where((CompSewageHandler x) => x.Blocked == false).Max(x => x.Props.priority);
            List<CompSewageHandler> list = Sewers.Where((CompSewageHandler x) => x.Blocked == false && x.Props.priority == maxPrio).ToList();
            if (list.NullOrEmpty())
            {
                return false;
            }

            float num = list.Count;
            // Split evenly: 3 sewage over 2 top-priority handlers adds 1.5 to each buffer.
            float num2 = sewageUsedPerTick / num;
            foreach (CompSewageHandler aaa in list)
            {
                aaa.sewageBuffer += num2;
            }
            return true;
        }

        public void Tick()
        {
            // The rebuild comes first so that the sums below use the current members.
            if (this.dirty)
            {
                this.dirty = false;
                this.InitNet();
            }
            if (this.slave)
            {
                return;
            }
            this.TickHeating();
            this.TickAircon();
            this.TickWater();
        }
        /// <summary>
        /// CoolingCap works out to outdoor over indoor capacity, clamped to 0..1. For example,
        /// indoor 200 and outdoor 150 give 0.75, outdoor above indoor gives 1, and no indoor units
        /// give 0.
        /// </summary>
        private void TickAircon()
        {
            this.OutdoorUnitCapacitySum = Aircons.Sum((CompAirconBaseUnit x) => x.Capacity);
            this.IndoorUnitCapacitySum = Airvents.Sum((CompAirconIndoorUnit x) => x.Capacity);
            this.CoolingCap = 0f;
            if (this.IndoorUnitCapacitySum > 0f)
            {
                float num = (this.IndoorUnitCapacitySum - this.OutdoorUnitCapacitySum) / this.IndoorUnitCapacitySum;
                this.CoolingCap = Mathf.Clamp01(1f - num);
            }
        }
        /// <summary>
        /// HeatingCap is boiler capacity over heat-store capacity, clamped to 0..1, and 0 when
        /// there are no store capacities.
        /// </summary>
        private void TickHeating()
        {
            this.BoilerCapacitySum = Boilers.Sum((CompBoiler x) => x.Capacity);
            this.HeatStoreCapacitySum = HeatStores.Sum((HeatStore x) => x.GetStoreCapacity);
            this.HeatingCap = 0f;
            if (this.HeatStoreCapacitySum > 0f)
            {
                float num = (this.HeatStoreCapacitySum - this.BoilerCapacitySum) / this.HeatStoreCapacitySum;
                this.HeatingCap = Mathf.Clamp01(1f - num);
            }
        }
        /// <summary>
        /// WaterCap is pumping over groundwater capacity, clamped to 0..1. The flow is the smaller
        /// of the two sums split across towers that are not full, then divided by 60000. For
        /// example, ground 600, pumps 1200 and 2 towers that are not full give 0.005 per tower.
        /// </summary>
        private void TickWater()
        {
            this.GroundWaterCapacitySum = WaterWells.Sum((CompWaterInlet x) => x.GroundWaterCapacity);
            this.PumpingCapacitySum = WaterPumps.Sum((CompWaterPumpingStation x) => x.Capacity);
            this.WaterCap = 0f;
            if (this.GroundWaterCapacitySum > 0f)
            {
                float num = (this.GroundWaterCapacitySum - this.PumpingCapacitySum) / this.GroundWaterCapacitySum;
                this.WaterCap = Mathf.Clamp01(1f - num);
            }
            this.WaterPumpedPerTick = 0f;
            // Despite its name, this is a count of towers below their storage cap.
            var nonFullWaterTowersExist = this.WaterTowers.Count(x => x.WaterStorage < x.Props.WaterStorageCap);
            float num2 = Mathf.Min(this.GroundWaterCapacitySum, this.PumpingCapacitySum);
            if (nonFullWaterTowersExist > 0 && num2 > 0f)
            {
                float num3 = num2 / (float)nonFullWaterTowersExist;
                this.WaterPumpedPerTick = num3 / 60000f;
            }
        }

        /// <summary>
        /// Member lists, filled only by InitNet and kept as they are between rebuilds.
        /// </summary>
        public List<CompWaterTrader> WaterUsers = new List<CompWaterTrader>();
        public List<CompThermostat> thermostats = new List<CompThermostat>();
        public List<CompBoiler> Boilers = new List<CompBoiler>();
        public List<CompRadiator> Radiators = new List<CompRadiator>();
        public List<HeatStore> HeatStores = new List<HeatStore>();
        public List<HeatStore> HotWaterTanks = new List<HeatStore>();

        public List<CompAirconIndoorUnit> Airvents = new List<CompAirconIndoorUnit>();
        public List<CompAirconBaseUnit> Aircons = new List<CompAirconBaseUnit>();

        public List<CompWaterFiltration> Filters = new List<CompWaterFiltration>();

        public List<CompWaterInlet> WaterWells = new List<CompWaterInlet>();
        public List<CompWaterPumpingStation> WaterPumps = new List<CompWaterPumpingStation>();
        public List<CompWaterStorage> WaterTowers = new List<CompWaterStorage>();

        public List<CompSewageHandler> Sewers = new List<CompSewageHandler>();

        public List<CompPipe> Pipes = new List<CompPipe>();

        public List<Building_AssignableFixture> Toilets = new List<Building_AssignableFixture>();
    }

}
