/*
 * Apparel that models a suit's life support: oxygen, a CO2 scrubber and CO2 level, pressure, a
 * nutrient reserve and a MAG fill level, all backed by a CompBatteryPack. Every 150 ticks for a
 * player-faction wearer, Tick drains the battery, tops up food and bladder from the suit, and
 * sounds an alarm when oxygen, pressure or charge run low. useAir and refill change the gas
 * levels. DrawDynamic overlays suit and helmet lights whose look depends on charge. An evaGizmo
 * for the suit is offered when exactly one thing is selected.
 */
using System.Collections.Generic;
using System.Linq;
using RenlaLix;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace ValtaVex;

[StaticConstructorOnStartup]
public class Apparel_EVAsuit : Apparel
{
    private const float MinDrawSize = 1.2f;
    private const float MaxDrawSize = 1.55f;
    private const float daysO2 = 150f;
    private const float daysCO2 = 300f;
    private CompBatteryPack batRef;
    public bool Bloody;
    public float co2Scrubber = 1000f;
    public float co2;
    public bool Flasher = true;
    public float MAG;
    public float nutrients = 1f;
    public float o2 = 5000f;
    public float pressure = 1000f;
    public bool Vomit;
    public float MaxO2 = 5000f;

    public CompBatteryPack Battery
    {
        get
        {
            // The battery comp is looked up once and cached in batRef.
            if (batRef == null) batRef = GetComp<CompBatteryPack>();

            return batRef;
        }
    }

    /// <summary>
    /// Draining storedEnergyMax/120000 per tick empties a full battery in 120000 ticks; Tick
    /// applies 150 ticks' worth at once.
    /// </summary>
    public float PowerUsagePerTick => Battery.Props.storedEnergyMax / 120000;
    public float getPercentO2 => o2 / MaxO2;
    /// <summary>
    /// CO2 and pressure use a 0..1000 scale, so a value of 500 gives 0.5.
    /// </summary>
    public float getPercentCO2 => co2 / 1000;
    public float getPercentPSI => pressure / 1000;
    public bool Powered => Battery.StoredEnergy > 0f;

    /// <summary>
    /// Maps pressure 0..1000 linearly onto 0..14.69 PSI, clamped; a pressure of 500 gives about
    /// 7.35.
    /// </summary>
    public float getPSI => GenMath.LerpDoubleClamped(0f, 1000, 0f, 14.69f, pressure);


    public override void PostApplyDamage(DamageInfo dinfo, float totalDamageDealt)
    {
        base.PostApplyDamage(dinfo, totalDamageDealt);
    }


    public void DrawDynamic(PawnRenderer renderer, Vector3 rootLoc, float angle, Rot4 pawnRotation, PawnRenderFlags flags)
    {
        var rootLoc2 = rootLoc;
        if (pawnRotation != Rot4.North)
            rootLoc2.y += 27.34375f / 1000f;
        else
            rootLoc2.y += 23.4375f / 1000f;

        var quat = Quaternion.AngleAxis(angle, Vector3.up);
        var rot = pawnRotation;
        // Lights are drawn only while the battery holds charge. On low charge, the body lights
        // turn red and appear only during alternate 75-tick Flasher phases; otherwise the normal
        // light material is used. The helmet light is drawn whenever there is charge.
        if (Battery.ChargePct > 0f)
        {
            var mesh = MeshPool.humanlikeBodySet.MeshAt(rot);
            var rootLoc3 = rootLoc;
            if (rot != Rot4.North)
                rootLoc3.y += 0.0244375f;
            else
                rootLoc3.y += 0.02834375f;

            Vector3 drawPos;
            Vector3 drawLoc;
            if (Battery.LowCharge)
            {
                if (Flasher)
                {
                    var mat = GraphicsCache.SuitLights.GetColoredVersion(ShaderDatabase.MoteGlow, Color.red, Color.red)
                        .MatAt(rot);
                    GenDraw.DrawMeshNowOrLater(mesh, rootLoc3, quat, mat,
                        flags.FlagSet(PawnRenderFlags.DrawNow));
                }
            }
            else
            {
                var mat2 = GraphicsCache.SuitLights.MatAt(rot);
                GenDraw.DrawMeshNowOrLater(mesh, rootLoc3, quat, mat2, flags.FlagSet(PawnRenderFlags.DrawNow));
            }

            var mesh2 = MeshPool.humanlikeHairSetAverage.MeshAt(rot);
            // The helmet light follows the head: the renderer's head offset is rotated by the body
            // angle, and the mesh is raised above the body lights.
            drawLoc = quat * renderer.BaseHeadOffsetAt(rot);
            drawPos = rootLoc + drawLoc;
            drawPos.y += 3.125f / 100f;
            var mat3 = GraphicsCache.HelmetLights.MatAt(rot);
            GenDraw.DrawMeshNowOrLater(mesh2, drawPos, quat, mat3, flags.FlagSet(PawnRenderFlags.DrawNow));
        }
    }


    public void useAir(float o2used, float co2added)
    {
        // While the battery has any charge, oxygen is only clamped and nothing is consumed; the
        // gases change only when the battery is empty.
        if (Battery.ChargePct > 0f)
        {
            o2 = Mathf.Clamp(o2, 0f, MaxO2);
            return;
        }

        o2 = Mathf.Clamp(o2 - o2used, 0f, MaxO2);
        // The scrubber absorbs CO2 until it is used up, and only then does CO2 rise. For example,
        // a scrubber at 10 with co2added of 15 ends at 0, and co2 is unchanged that call.
        if (co2Scrubber > 0f)
            co2Scrubber = Mathf.Clamp(co2Scrubber - co2added, 0f, 1000f);
        else
            co2 = Mathf.Clamp(co2 + co2added, 0f, 1000f);
    }

    /// <summary>
    /// A refill always resets CO2 to zero; oxygen and pressure are raised but capped at MaxO2 and
    /// 1000.
    /// </summary>
    public void refill(float fo2, float fn2)
    {
        o2 = Mathf.Min(o2 + fo2, MaxO2);
        co2 = 0f;
        pressure = Mathf.Min(pressure + fn2, 1000f);
    }


    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref nutrients, "nutrients", 1f);
        Scribe_Values.Look(ref MAG, "MAG");
        // A missing o2 value loads as 20000, which is above MaxO2 until a clamp in useAir brings
        // it down.
        Scribe_Values.Look(ref o2, "o2", 20000f);
        Scribe_Values.Look(ref co2, "co2");
        Scribe_Values.Look(ref pressure, "pressure", 1000f);
        Scribe_Values.Look(ref co2Scrubber, "co2Scrubber", 1000f);
    }

    public override IEnumerable<Gizmo> GetWornGizmos()
    {
        if (Find.Selector.NumSelected == 1)
            yield return new evaGizmo
            {
                suit = this
            };

        foreach (var c in Battery.CompGetGizmosExtra()) yield return c;
    }

    public override void Tick()
    {
        base.Tick();
        // Flasher toggles every 75 ticks and gates the red low-charge lights in DrawDynamic.
        if (this.IsHashIntervalTick(75)) Flasher = !Flasher;

        if (this.IsHashIntervalTick(150) && Wearer != null)
        {
            // Wearers outside the player faction skip all life-support handling below, including
            // the alarm.
            if (Wearer.Faction == null || !Wearer.Faction.IsPlayer)
                return;
            // There is no battery drain while the wearer is held by a transporter whose parent is
            // a Fleet_ShipBuilding with O2pc above zero.
            if (Wearer.ParentHolder is CompTransporter shuttle &&
                shuttle.parent is Fleet_ShipBuilding fb &&
                fb.O2pc > 0f)
            {
            }
            else
            {
                Battery?.Discharge(PowerUsagePerTick * 150f);
            }

            if (Wearer.Awake())
            {
                // Below a quarter food, the need is set to the whole nutrient reserve at once. For
                // example, food 0.2 with nutrients 0.6 becomes food 0.6. The 0.5 check below then
                // finds nutrients at 0.
                if (Wearer.needs.food.CurLevel < 0.25f && nutrients > 0f)
                {
                    Wearer.needs.food.CurLevel = nutrients;
                    nutrients = 0f;
                }

                // Between 0.25 and 0.5 food, each pass adds 0.2 food and takes 0.2 from the
                // reserve, so a full reserve lasts about five such passes.
                if (Wearer.needs.food.CurLevel < 0.5f && nutrients > 0f)
                {
                    Wearer.needs.food.CurLevel += 0.2f;
                    nutrients = Mathf.Clamp01(nutrients - 0.2f);
                }

                // Bladder relief fills the need (1 is relieved) and MAG by 0.25, so it fires at most
                // four times before MAG reaches 1.
                if (Wearer.needs.TryGetNeed<Need_Bladder>().CurLevel < 0.5f && MAG < 1f)
                {
                    Wearer.needs.TryGetNeed<Need_Bladder>().CurLevel = 1f;
                    MAG += 0.25f;
                }
            }

            // Below 5% oxygen, below 25% pressure or on low charge, a sleeping wearer's job is
            // force-ended and the alarm plays on each 150-tick pass.
            if (getPercentO2 <= 0.05f || getPercentPSI <= 0.25f || Battery.LowCharge)
            {
                if (!Wearer.Awake())
                    Wearer.jobs.curDriver.EndJobWith(JobCondition.InterruptForced);
                DubDef.suitAlarm.PlayOneShot(new TargetInfo(Wearer.Position, Wearer.Map));
            }
        }
    }
}
