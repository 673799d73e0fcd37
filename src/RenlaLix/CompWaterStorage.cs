/*
 * A water tank that fills from its pipe net and tracks the quality of what it holds. It caches the
 * first CompPipe at spawn. On each tick with room left and water pumped, it adds
 * WaterPumpedPerTick up to WaterStorageCap and then sets quality. FillTank and drain set the level
 * directly, and both level and quality are saved.
 */
using System.Linq;
using UnityEngine;
using Verse;

namespace RenlaLix
{
    public class CompWaterStorage : ThingComp
    {
        public float WaterStorage;

        public ContaminationLevel WaterQuality;

        public CompPipe PipeComp;

        public CompProperties_WaterStorage Props => (CompProperties_WaterStorage)props;

        public float space => Props.WaterStorageCap - WaterStorage;

        /// <summary>
        /// Fill fraction, e.g. 250 of 1000 gives 0.25.
        /// </summary>
        public float CapPercent => WaterStorage / Props.WaterStorageCap;

        public void FillTank()
        {
            WaterStorage = Props.WaterStorageCap;
        }

        public void drain()
        {
            WaterStorage = 0f;
            WaterQuality = ContaminationLevel.Treated;
        }

        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            PipeComp = parent.GetComps<CompPipe>().FirstOrDefault();
        }

        /// <summary>
        /// Takes this tower's share of the net's pumped water. Filtered water is treated; water
        /// from a well polluted past its threshold contaminates the tower.
        /// </summary>
        public override void CompTick()
        {
            base.CompTick();
            var net = PipeComp?.pipeNet;
            if (net == null || space <= 0f || net.WaterPumpedPerTick <= 0f)
            {
                return;
            }
            // For example, 990 plus 20 pumped stops at 1000.
            WaterStorage = Mathf.Min(Props.WaterStorageCap, WaterStorage + net.WaterPumpedPerTick);
            // The checks run in this order, so a filter overrides polluted wells. With neither,
            // quality is raised to Untreated only when it ranks below Untreated, which leaves
            // Contaminated as it is.
            if (net.HasFilter)
            {
                WaterQuality = ContaminationLevel.Treated;
            }
            else if (net.WaterWells.Any(x => x.PollutionPct >= 1f))
            {
                WaterQuality = ContaminationLevel.Contaminated;
            }
            else if (WaterQuality < ContaminationLevel.Untreated)
            {
                WaterQuality = ContaminationLevel.Untreated;
            }
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            Scribe_Values.Look(ref WaterStorage, "WaterStorage");
            Scribe_Values.Look(ref WaterQuality, "WaterQuality");
        }
    }
}
