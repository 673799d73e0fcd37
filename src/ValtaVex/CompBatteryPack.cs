/*
 * Energy lives on the comp and is saved with its thing. Charging and draining keep it within
 * 0..storedEnergyMax. When ShowGizmo is set, a button shows the charge; clicking it refills the
 * pack only in god mode.
 */
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    /// <summary>
    /// A battery carried in the thing itself, charged by AddEnergy (scaled by efficiency) and
    /// drained by Discharge.
    /// </summary>
    public class CompBatteryPack : ThingComp
    {
        public float StoredEnergy;

        public CompProperties_BatteryPack Props => (CompProperties_BatteryPack)props;

        /// <summary>
        /// A fraction of capacity, so LowCharge holds below 0.2; 19 of 100 counts as low.
        /// </summary>
        public float ChargePct => StoredEnergy / Props.storedEnergyMax;

        public bool LowCharge => ChargePct < 0.2f;

        public override void PostPostMake()
        {
            base.PostPostMake();
            // This runs when the thing is made; a loaded thing gets its value back through
            // PostExposeData.
            if (Props.StartCharged)
            {
                StoredEnergy = Props.storedEnergyMax;
            }
        }

        public void AddEnergy(float amount)
        {
            // Efficiency scales the input only: at 0.8, adding 100 stores 80, capped at the
            // maximum.
            StoredEnergy = Mathf.Min(StoredEnergy + amount * Props.efficiency, Props.storedEnergyMax);
        }

        public void Discharge(float amount)
        {
            // Draining is not scaled; a request larger than the charge just empties the pack.
            StoredEnergy = Mathf.Max(StoredEnergy - amount, 0f);
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            // A missing key loads as 0.
            Scribe_Values.Look(ref StoredEnergy, "storedEnergy");
        }

        public override IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            if (Props.ShowGizmo)
            {
                yield return new Command_Action
                {
                    defaultLabel = Props.GizmoLabel + " " + ChargePct.ToStringPercent(),
                    defaultDesc = StoredEnergy.ToString("F0") + " / " + Props.storedEnergyMax.ToString("F0") + " Wd",
                    action = delegate
                    {
                        // Outside god mode a click does nothing.
                        if (DebugSettings.godMode)
                        {
                            StoredEnergy = Props.storedEnergyMax;
                        }
                    }
                };
            }
        }
    }
}
