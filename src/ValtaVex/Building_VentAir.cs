/*
 * Vent that, while its switch is on, hands itself to the map air component on one interval and
 * equalizes temperature through itself every 250 ticks. Both checks add the thing's ID hash offset
 * to the tick, which spreads vents across different ticks of each cycle. The open field is saved,
 * but the inspect string shows the switch state.
 */
using System.Text;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace ValtaVex
{
    public class Building_VentAir : Building_TempControl
    {
        public bool open;
        public float roomCo2;
        public float roomO2;

        public MapComponent_Air airComp;

        public CompFlickable flicker;

        public string fem = "feminazi";

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            this.airComp = this.Map.GetComponent<MapComponent_Air>();
            this.flicker = base.GetComp<CompFlickable>();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look<bool>(ref this.open, "open", false, false);
        }

        public override void Tick()
        {
            // Uses the same offset as the 250-tick check below, so each vent keeps a fixed phase
            // in both cycles.
            if ((Find.TickManager.TicksGame + base.thingIDNumber.HashOffset()) % DubUtils.fast == 0)
            {
                if (this.flicker.SwitchIsOn)
                {
                    this.airComp.ventBuidling(this);
                }
            }
            if ((Find.TickManager.TicksGame + base.thingIDNumber.HashOffset()) % 250 == 0)
            {
                if (this.flicker.SwitchIsOn)
                {
                    GenTemperature.EqualizeTemperaturesThroughBuilding(this, 14f, true);
                }
            }
        }

        public override string GetInspectString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(base.GetInspectString());
            stringBuilder.AppendLine();
            stringBuilder.Append("open = " + this.flicker.SwitchIsOn.ToString());
            return stringBuilder.ToString();
        }
    }
}
