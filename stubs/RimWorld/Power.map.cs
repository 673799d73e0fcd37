// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public partial class CompProperties_Power : CompProperties
    {
        public float basePowerConsumption;
        public bool transmitsPower;
    }

    public partial class CompProperties_Battery : CompProperties_Power
    {
        public float storedEnergyMax = 1000f;
        public float efficiency = 0.5f;
        public CompProperties_Battery() { compClass = typeof(CompPowerBattery); }
    }

    public abstract partial class CompPower : ThingComp
    {
        public const float WattsToWattDaysPerTick = 1.6666667E-05f;
        public PowerNet transNet;
        public CompPower connectParent;
        public CompProperties_Power Props => (CompProperties_Power)props;
        public PowerNet PowerNet => transNet ?? connectParent?.transNet;
        public bool TransmitsPowerNow => Props.transmitsPower;
        public override void PostSpawnSetup(bool respawningAfterLoad) { base.PostSpawnSetup(respawningAfterLoad); parent.Map.powerNetManager.dirty = true; }
        public override void PostDeSpawn(Map map) { base.PostDeSpawn(map); map.powerNetManager.dirty = true; connectParent = null; transNet = null; }
        public void TryManualReconnect() => PowerConnectionMaker.TryConnectToAnyPowerNet(this);
    }

    public partial class CompPowerTrader : CompPower
    {
        public bool powerOnInt;
        public float powerOutputInt;
        public float PowerOutput { get => powerOutputInt; set => powerOutputInt = value; }
        public bool PowerOn
        {
            get => powerOnInt;
            set { if (powerOnInt == value) return; powerOnInt = value; parent.BroadcastCompSignal(value ? "PowerTurnedOn" : "PowerTurnedOff"); }
        }
        public override void PostSpawnSetup(bool respawningAfterLoad) { base.PostSpawnSetup(respawningAfterLoad); PowerOutput = -Props.basePowerConsumption; }
        public override void PostDeSpawn(Map map) { base.PostDeSpawn(map); PowerOn = false; }
    }

    public partial class CompPowerPlant : CompPowerTrader
    {
        public virtual float DesiredPowerOutput => -Props.basePowerConsumption;
        public override void CompTick() { base.CompTick(); PowerOutput = parent.WantsToBeOn() && !parent.IsBrokenDown() ? DesiredPowerOutput : 0f; }
    }

    public partial class CompPowerPlantSolar : CompPowerPlant
    {
        /// <summary>
        /// Output drops to zero if the parent's own cell is roofed; otherwise it is scaled by sky
        /// glow alone. RimWorld's solar generator scales by the roofed share of all its occupied
        /// cells.
        /// </summary>
        public override float DesiredPowerOutput => parent.Position.Roofed(parent.Map) ? 0f : base.DesiredPowerOutput * parent.Map.skyManager.CurSkyGlow;
    }

    public partial class CompPowerBattery : CompPowerTrader
    {
        /// <summary>
        /// There is no CompTick here, so a stored charge never self-discharges, whereas RimWorld
        /// batteries lose 5 W continuously.
        /// </summary>
        public float storedEnergy;
        public new CompProperties_Battery Props => (CompProperties_Battery)props;
        public float StoredEnergy => storedEnergy;
        public float StoredEnergyPct => storedEnergy / Props.storedEnergyMax;
        public float AmountCanAccept => (Props.storedEnergyMax - storedEnergy) / Props.efficiency;
        public void AddEnergy(float amount) => storedEnergy = Mathf.Min(storedEnergy + amount * Props.efficiency, Props.storedEnergyMax);
        public void DrawPower(float amount) => storedEnergy = Mathf.Max(storedEnergy - amount, 0f);
        public override void PostSpawnSetup(bool respawningAfterLoad) { base.PostSpawnSetup(respawningAfterLoad); PowerOutput = 0f; }
        public override void PostExposeData() { base.PostExposeData(); Scribe_Values.Look(ref storedEnergy, "storedPower"); }
    }

    public partial class PowerNet
    {
        public Map map;
        public List<CompPower> transmitters = new List<CompPower>(), connectors = new List<CompPower>();
        public IEnumerable<CompPowerTrader> powerComps => connectors.Concat(transmitters).OfType<CompPowerTrader>().Where(c => c is not CompPowerBattery);
        public IEnumerable<CompPowerBattery> batteryComps => connectors.Concat(transmitters).OfType<CompPowerBattery>();
        public float CurrentStoredEnergy() => batteryComps.Sum(b => b.StoredEnergy);
        public void PowerNetTick()
        {
            var users = powerComps.Where(c => c.PowerOutput < 0f && c.parent.WantsToBeOn() && !c.parent.IsBrokenDown()).ToList();
            float energy = (powerComps.Where(c => c.PowerOutput > 0f).Sum(c => c.PowerOutput) + users.Sum(c => c.PowerOutput)) * CompPower.WattsToWattDaysPerTick;
            bool enough = energy >= 0f || CurrentStoredEnergy() >= -energy;
            var batteries = batteryComps.ToList();
            // Surplus is split equally even into full batteries, so a full battery's share is lost
            // instead of being passed to batteries that can still accept it, as RimWorld does.
            // When storage cannot cover a deficit, the batteries are left untouched and the line
            // below switches off every consumer at once. Example: 1000 W produced and 400 W used
            // give 600 × 1.6666667E-05 = 0.01 W·days per tick; two batteries get 0.005 each and
            // store 0.0025 at efficiency 0.5.
            if (energy > 0f) foreach (CompPowerBattery b in batteries) b.AddEnergy(energy / batteries.Count);
            else if (enough) foreach (CompPowerBattery b in batteries) { float d = Mathf.Min(-energy, b.StoredEnergy); b.DrawPower(d); energy += d; }
            foreach (CompPowerTrader c in powerComps) c.PowerOn = c.PowerOutput >= 0f ? c.parent.WantsToBeOn() : enough && users.Contains(c);
        }
    }

    public partial class PowerNetManager
    {
        public Map map;
        public bool dirty = true;
        public List<PowerNet> allNets = new List<PowerNet>();
        public PowerNetManager(Map map) { this.map = map; }
        public List<PowerNet> AllNetsListForReading { get { UpdatePowerNets(); return allNets; } }
        public void UpdatePowerNets()
        {
            if (!dirty) return;
            dirty = false;
            List<CompPower> all = map.things.OfType<ThingWithComps>().SelectMany(t => t.GetComps<CompPower>()).ToList();
            foreach (CompPower c in all) { c.transNet = null; c.connectParent = null; }
            allNets = new List<PowerNet>();
            foreach (CompPower start in all.Where(c => c.TransmitsPowerNow))
            {
                if (start.transNet != null) continue;
                var net = new PowerNet { map = map };
                allNets.Add(net);
                var open = new Stack<CompPower>();
                open.Push(start);
                start.transNet = net;
                while (open.Count > 0)
                {
                    CompPower cur = open.Pop();
                    net.transmitters.Add(cur);
                    // This distance test lets a 1×1 transmitter join its diagonal neighbours,
                    // because their distance squared of 2 is within 1 + area 1. RimWorld links
                    // transmitters through cardinal neighbours only.
                    foreach (IntVec3 c in cur.parent.OccupiedRect().AdjacentCells.Concat(cur.parent.OccupiedRect().Cells))
                        foreach (CompPower n in c.InBounds(map) ? c.GetThingList(map).OfType<ThingWithComps>().SelectMany(t => t.GetComps<CompPower>()) : Enumerable.Empty<CompPower>())
                            if (n.TransmitsPowerNow && n.transNet == null && (c - cur.parent.Position).LengthHorizontalSquared <= 1 + cur.parent.def.size.Area) { n.transNet = net; open.Push(n); }
                }
            }
            foreach (CompPower c in all.Where(c => !c.TransmitsPowerNow && c.parent.def.ConnectToPower)) PowerConnectionMaker.TryConnectToAnyPowerNet(c);
        }
        public void PowerNetsTick() { UpdatePowerNets(); foreach (PowerNet n in allNets) n.PowerNetTick(); }
    }

    public static partial class PowerConnectionMaker
    {
        public static void TryConnectToAnyPowerNet(CompPower pc, List<PowerNet> disallowedNets = null)
        {
            pc.connectParent?.PowerNet?.connectors.Remove(pc);
            pc.connectParent = BestTransmitterForConnector(pc.parent.Position, pc.parent.Map, disallowedNets);
            pc.connectParent?.PowerNet?.connectors.Add(pc);
        }
        public static CompPower BestTransmitterForConnector(IntVec3 connectorPos, Map map, List<PowerNet> disallowedNets = null) =>
            CellRect.SingleCell(connectorPos).ExpandedBy(6).ClipInsideMap(map).Cells.Select(c => c.GetTransmitter(map)?.PowerComp)
                .Where(p => p != null && p.TransmitsPowerNow && (disallowedNets == null || !disallowedNets.Contains(p.PowerNet)))
                .OrderBy(p => (p.parent.Position - connectorPos).LengthHorizontalSquared).FirstOrDefault();
    }

    public partial class CompProperties_Flickable : CompProperties
    {
        public string commandTexture = "UI/Commands/DesirePower";
        public CompProperties_Flickable() { compClass = typeof(CompFlickable); }
    }

    public partial class CompFlickable : ThingComp
    {
        public bool switchOnInt = true, wantSwitchOn = true;
        public Graphic offGraphic;
        public CompProperties_Flickable Props => (CompProperties_Flickable)props;
        public bool SwitchIsOn
        {
            get => switchOnInt;
            set { if (switchOnInt == value) return; switchOnInt = value; parent.BroadcastCompSignal(value ? "FlickedOn" : "FlickedOff"); parent.Map?.mapDrawer.MapMeshDirty(parent.Position, MapMeshFlag.Things); }
        }
        public Graphic CurrentGraphic => SwitchIsOn ? parent.def.graphic : offGraphic ??= GraphicDatabase.Get(parent.def.graphicData.graphicClass, parent.def.graphicData.texPath + "_Off", ShaderDatabase.Cutout, parent.def.graphicData.drawSize, parent.def.graphicData.color, Color.white);
        public bool WantsFlick() => wantSwitchOn != switchOnInt;
        public void DoFlick() { SwitchIsOn = !SwitchIsOn; wantSwitchOn = switchOnInt; }
        public override void PostExposeData() { Scribe_Values.Look(ref switchOnInt, "switchOn", true); Scribe_Values.Look(ref wantSwitchOn, "wantSwitchOn", true); }
        public override IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            // The toggle flips the switch at once through DoFlick. In RimWorld it only changes
            // wantSwitchOn, and a pawn must then come to flick the switch.
            yield return new Command_Toggle { defaultLabel = "CommandDesignateTogglePowerLabel".Translate(), icon = ContentFinder<Texture2D>.Get(Props.commandTexture), isActive = () => wantSwitchOn, toggleAction = DoFlick };
        }
    }

    public static partial class FlickUtility
    {
        public static bool WantsToBeOn(this Thing t) => (t as ThingWithComps)?.GetComp<CompFlickable>()?.SwitchIsOn ?? true;
    }

    public partial class CompBreakdownable : ThingComp
    {
        public bool brokenDownInt;
        public bool BrokenDown => brokenDownInt;
        public void DoBreakdown() { brokenDownInt = true; parent.BroadcastCompSignal("Breakdown"); }
        public void Notify_Repaired() { brokenDownInt = false; parent.BroadcastCompSignal("Repaired"); }
        public override void PostExposeData() => Scribe_Values.Look(ref brokenDownInt, "brokenDown");
    }

    public static partial class BreakdownableUtility
    {
        public static bool IsBrokenDown(this Thing t) => (t as ThingWithComps)?.GetComp<CompBreakdownable>()?.BrokenDown ?? false;
    }

    public partial class CompProperties_Refuelable : CompProperties
    {
        public float fuelCapacity = 2f, fuelConsumptionRate = 1f, initialFuelPercent;
        public bool consumeFuelOnlyWhenUsed;
        public ThingFilter fuelFilter = new ThingFilter();
        public CompProperties_Refuelable() { compClass = typeof(CompRefuelable); }
        public override void ResolveReferences(ThingDef parentDef) { base.ResolveReferences(parentDef); fuelFilter.ResolveReferences(); }
    }

    [StaticConstructorOnStartup]
    public partial class CompRefuelable : ThingComp
    {
        public static readonly Texture2D SetTargetFuelLevelCommand = ContentFinder<Texture2D>.Get("UI/Commands/SetTargetFuelLevel");
        public float fuel;
        public float configuredTargetFuelLevel = -1f;
        public CompProperties_Refuelable Props => (CompProperties_Refuelable)props;
        public float Fuel => fuel;
        public bool HasFuel => fuel > 0f;
        public float FuelPercentOfMax => fuel / Props.fuelCapacity;
        public float TargetFuelLevel { get => configuredTargetFuelLevel >= 0f ? configuredTargetFuelLevel : Props.fuelCapacity; set => configuredTargetFuelLevel = Mathf.Clamp(value, 0f, Props.fuelCapacity); }
        public override void Initialize(CompProperties props) { base.Initialize(props); fuel = Props.fuelCapacity * Props.initialFuelPercent; }
        public void Refuel(float amount) { bool was = HasFuel; fuel = Mathf.Min(fuel + amount, Props.fuelCapacity); if (!was && HasFuel) parent.BroadcastCompSignal("Refueled"); }
        public void ConsumeFuel(float amount) { if (!HasFuel) return; fuel = Mathf.Max(fuel - amount, 0f); if (!HasFuel) parent.BroadcastCompSignal("RanOutOfFuel"); }
        public void Notify_UsedThisTick() => ConsumeFuel(Props.fuelConsumptionRate / 60000f);
        public override void CompTick() { if (!Props.consumeFuelOnlyWhenUsed && parent.WantsToBeOn()) ConsumeFuel(Props.fuelConsumptionRate / 60000f); }
        public override void CompTickRare() { if (!Props.consumeFuelOnlyWhenUsed && parent.WantsToBeOn()) ConsumeFuel(Props.fuelConsumptionRate * 250f / 60000f); }
        public override void PostExposeData() { Scribe_Values.Look(ref fuel, "fuel"); Scribe_Values.Look(ref configuredTargetFuelLevel, "configuredTargetFuelLevel", -1f); }
    }

    public partial class CompProperties_Glower : CompProperties
    {
        public float glowRadius = 14f;
        public CompProperties_Glower() { compClass = typeof(CompGlower); }
    }

    public partial class CompGlower : ThingComp
    {
        public bool glowOnInt;
        public CompProperties_Glower Props => (CompProperties_Glower)props;
        public bool Glows => glowOnInt;
        public virtual bool ShouldBeLitNow => parent.Spawned && parent.WantsToBeOn() && (parent.GetComp<CompPowerTrader>()?.PowerOn ?? true) && (parent.GetComp<CompRefuelable>()?.HasFuel ?? true);
        public void UpdateLit(Map map)
        {
            bool lit = ShouldBeLitNow;
            if (lit == glowOnInt) return;
            glowOnInt = lit;
            if (lit) map.glowGrid.RegisterGlower(this); else map.glowGrid.DeRegisterGlower(this);
        }
        public override void PostSpawnSetup(bool respawningAfterLoad) => UpdateLit(parent.Map);
        public override void ReceiveCompSignal(string signal) { if (parent.Spawned) UpdateLit(parent.Map); }
        public override void PostDeSpawn(Map map) => UpdateLit(map);
    }

    public partial class CompProperties_HeatPusher : CompProperties
    {
        public float heatPerSecond, heatPushMaxTemperature = 99999f, heatPushMinTemperature = -99999f;
        public CompProperties_HeatPusher() { compClass = typeof(CompHeatPusher); }
    }

    public partial class CompHeatPusher : ThingComp
    {
        public CompProperties_HeatPusher Props => (CompProperties_HeatPusher)props;
        public virtual bool ShouldPushHeatNow => parent.SpawnedOrAnyParentSpawned && parent.AmbientTemperature < Props.heatPushMaxTemperature && parent.AmbientTemperature > Props.heatPushMinTemperature
            && parent.WantsToBeOn() && !parent.IsBrokenDown() && (parent.GetComp<CompPowerTrader>()?.PowerOn ?? true) && (parent.GetComp<CompRefuelable>()?.HasFuel ?? true);
        public override void CompTick() { if (parent.IsHashIntervalTick(60) && ShouldPushHeatNow) GenTemperature.PushHeat(parent.PositionHeld, parent.MapHeld, Props.heatPerSecond); }
        public override void CompTickRare() { if (ShouldPushHeatNow) GenTemperature.PushHeat(parent.PositionHeld, parent.MapHeld, Props.heatPerSecond * 250f / 60f); }
    }
}

namespace Verse
{
    using RimWorld;

    public partial class Map
    {
        public PowerNetManager powerNetManagerInt; public PowerNetManager powerNetManager => powerNetManagerInt ??= new PowerNetManager(this);
    }

    public partial class ThingDef
    {
        public bool ConnectToPower => comps.Any(c => c is CompProperties_Power p && !p.transmitsPower);
    }

    public partial class BuildingProperties
    {
        public bool allowWireConnection = true;
    }

    public partial class Building
    {
        public CompPower PowerComp => GetComp<CompPower>();
    }

    public partial class Thing
    {
        public bool SpawnedOrAnyParentSpawned => MapHeld != null;
    }
}
