/*
 * A heat store charged from its heating pipe net, keeping HeaterTemp as a fill fraction that is
 * saved with the building; LowCap is true whenever that fraction is below 1. Only a Heating-mode
 * CompPipe is used, so a building without one never charges.
 */
using System.Linq;
using DubCore;
using RenlaLix;
using UnityEngine;
using Verse;

namespace ElveRia;

public class CompHeatStore : ThingComp, HeatStore
{
    public float heaterTemp;

    public CompPipe PipeComp;

    public CompProperties_HeatStore Props => (CompProperties_HeatStore)props;

    public bool ForRunningWater => Props.ForRunningWater;

    public bool ThermostatControlled => Props.ThermostatControlled;

    public bool LowCap => HeaterTemp < 1f;

    public float HeaterTemp { get => heaterTemp; set => heaterTemp = value; }

    public float GetStoreCapacity => Props.StoreCapacity;

    public override void PostSpawnSetup(bool respawningAfterLoad)
    {
        base.PostSpawnSetup(respawningAfterLoad);
        PipeComp = parent.GetComps<CompPipe>().FirstOrDefault(x => x.mode == RenlaLix.PipeType.Heating);
    }

    /// <summary>
    /// Every 250 ticks the store warms by a tenth of the net's heating capacity, up to full.
    /// </summary>
    public override void CompTick()
    {
        base.CompTick();
        if (parent.IsHashIntervalTick(250) && PipeComp?.pipeNet is PlumbingNet net)
        {
            // For example, with HeatingCap 2 a store at 0.5 reaches 0.7, and a store at 0.95 stops
            // at 1.
            HeaterTemp = Mathf.Min(1f, HeaterTemp + net.HeatingCap * 0.1f);
        }
    }

    public override void PostExposeData()
    {
        base.PostExposeData();
        Scribe_Values.Look(ref heaterTemp, "HeaterTemp");
    }
}
