/*
 * A powered building that takes gas index 1 from its own cell in fixed steps and wears out a
 * filter as it does. Every 60 ticks it records the cell's level in roomCo2. When it is powered and
 * the level is above 75, it subtracts 75 from the cell and adds 75 to Filter. Reaching filterLimit
 * forces a breakdown, and the Breakdown signal resets Filter to zero.
 */
using System.Text;
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex;

public class Building_co2scrubber : Building
{
    private const float filterLimit = 400000f;
    public float Filter;
    public CompPowerTrader poowa;
    public float roomCo2;
    public MapComponent_Air airComp;

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref roomCo2, "roomCo2");
        Scribe_Values.Look(ref Filter, "Filter");
    }

    public override void SpawnSetup(Map map, bool respawningAfterLoad)
    {
        base.SpawnSetup(map, respawningAfterLoad);
        poowa = GetComp<CompPowerTrader>();
        airComp = Map.GetComponent<MapComponent_Air>();
    }


    public override void Tick()
    {
        base.Tick();
        if (this.IsHashIntervalTick(60))
        {
            // roomCo2 is updated even while broken down or unpowered, so it always shows the
            // cell's current level.
            roomCo2 = airComp.CG[1, Map.cellIndices.CellToIndex(Position)];
            if (!this.IsBrokenDown())
            {
                // At 75 per pass, the 400000 limit takes 5334 working passes, which is about
                // 320000 ticks.
                if (poowa.PowerOn && roomCo2 > 75f)
                {
                    var index = Map.cellIndices.CellToIndex(Position);
                    airComp.CG[1, index] = Mathf.Clamp(airComp.CG[1, index] - 75f, 0f, 1000f);
                    Filter += 75f;
                }

                if (Filter >= filterLimit) GetComp<CompBreakdownable>().DoBreakdown();
            }
        }
    }

    public override void ReceiveCompSignal(string signal)
    {
        base.ReceiveCompSignal(signal);
        // Any breakdown, not only one forced by a full filter, resets the filter count.
        if (signal == "Breakdown") Filter = 0f;
    }

    public override string GetInspectString()
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append(base.GetInspectString());
        stringBuilder.AppendLine();
        // While broken down, the inspect string shows a replacement prompt instead of the usage
        // percentage.
        if (this.IsBrokenDown())
            stringBuilder.Append("Filter needs replacing");
        else
            stringBuilder.Append("Filter used: " + (Filter / filterLimit).ToStringPercent("0.00"));

        return stringBuilder.ToString();
    }
}
