/*
 * A powered, flickable outlet that feeds gas from its gas pipe network into the map air grid CG at
 * its own cell. Every 60 ticks while active, it uses SiphonWokers.PullGas at flowRate to pull gas
 * indices 0 and 2 up to 1000 and index 1 up to 25. It then sets graphInt, the LED pattern that
 * Draw renders, and starts air-puff flecks if index 0 or 2 gained gas. Saved incident flags add
 * index 4 gas or pull index 1 at full rate, and also force a red blinking pattern. Gizmos step
 * flowRate by 100 within 0..1000.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;
using DrawUtils = ElveRia.DubUtils;

namespace ValtaVex;

public class Building_AirOutlet : Building
{
    /// <summary>
    /// Offsets of the two LEDs from DrawPos for the unrotated building; ledS is their draw scale.
    /// </summary>
    public Vector3 BotLEDset = new Vector3(-0.218f, 1f, -0.484f);
    public MapComponent_Air airComp;
    public bool co2incident;
    public CompFlickable flick;
    public float flowRate = 1000f;
    public CompPipe gasPipe;
    private int graphInt;
    private bool huffingAndPuffing;
    public Vector3 ledS = new Vector3(3f / 4f, 3f / 4f, 3f / 4f);
    public CompPowerTrader poowa;
    private float puff;
    public Vector3 TopLEDset = new Vector3(-0.296f, 1f, -0.484f);
    public bool toxicincident;

    public Vector3 BotLED
    {
        get
        {
            if (Rotation == Rot4.West)
            {
                var val = BotLEDset.RotatedBy(Rot4.East);
                val.x -= val.x * 2;
            }

            return BotLEDset.RotatedBy(Rotation);
        }
    }

    public Vector3 TopLED
    {
        get
        {
            if (Rotation == Rot4.West)
            {
                var val = TopLEDset.RotatedBy(Rot4.East);
                val.x -= val.x * 2;
            }

            return TopLEDset.RotatedBy(Rotation);
        }
    }

    public int GasGridID => gasPipe.GridID;

    public bool Active => !this.IsBrokenDown() && flick.SwitchIsOn;

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref toxicincident, "toxicincident");
        Scribe_Values.Look(ref co2incident, "co2incident");
        Scribe_Values.Look(ref flowRate, "flowRate", 1000f);
    }

    public override void Draw()
    {
        base.Draw();
        if (Active)
            switch (graphInt)
            {
                case 0:
                    DrawUtils.DrawLED(DrawPos + TopLED, ledS, Rotation.AsQuat, GraphicsCache.LEDorange);
                    DrawUtils.DrawLED(DrawPos + BotLED, ledS, Rotation.AsQuat, GraphicsCache.LEDgreen);
                    break;
                case 1:
                    DrawUtils.DrawLED(DrawPos + TopLED, ledS, Rotation.AsQuat, GraphicsCache.LEDgreen);
                    DrawUtils.DrawLED(DrawPos + BotLED, ledS, Rotation.AsQuat, GraphicsCache.LEDorange);
                    break;
                case 2:
                    DrawUtils.DrawLED(DrawPos + TopLED, ledS, Rotation.AsQuat, GraphicsCache.LEDred);
                    break;
                case 3:
                    DrawUtils.DrawLED(DrawPos + BotLED, ledS, Rotation.AsQuat, GraphicsCache.LEDred);
                    break;
                case 4:
                    DrawUtils.DrawLED(DrawPos + TopLED, ledS, Rotation.AsQuat, GraphicsCache.LEDgreen);
                    DrawUtils.DrawLED(DrawPos + BotLED, ledS, Rotation.AsQuat, GraphicsCache.LEDgreen);
                    break;
            }
    }

    public override void SpawnSetup(Map map, bool respawningAfterLoad)
    {
        base.SpawnSetup(map, respawningAfterLoad);
        // The first gas-mode pipe comp supplies the grid ID used by every PullGas call.
        gasPipe = GetComps<CompPipe>().FirstOrDefault(p => p.mode == PipeType.Gas);
        airComp = Map.GetComponent<MapComponent_Air>();
        poowa = GetComp<CompPowerTrader>();
        flick = GetComp<CompFlickable>();
    }


    public override void Tick()
    {
        base.Tick();
        // While the last 60-tick pass added gas, a puff spawns every 5 ticks. It drifts along the
        // outlet's facing direction, with up to 5 degrees of jitter and a size taken from puff.
        if (huffingAndPuffing && this.IsHashIntervalTick(5))
        {
            var position = Position.ToVector3Shifted();
            var dataStatic = FleckMaker.GetDataStatic(position, Map, FleckDefOf.AirPuff, puff);
            dataStatic.rotationRate = Rand.Range(-60f, 60f);
            dataStatic.velocityAngle = (position - (Position - Rotation.FacingCell).ToVector3Shifted()).AngleFlat() +
                                       Rand.Range(-5f, 5f);
            dataStatic.velocitySpeed = Rand.Range(0.6f, 1.75f);
            Map.flecks.CreateFleck(dataStatic);
        }

        if (this.IsHashIntervalTick(60) && Spawned)
        {
            // The puff flag is cleared each pass and set again only if gas was added, so puffs
            // stop within 60 ticks of the flow stopping.
            huffingAndPuffing = false;
            var num = Map.cellIndices.CellToIndex(Position);
            if (Active)
            {
                // Each pass flips between two states, which makes the LEDs blink. States 2/3
                // alternate red top and bottom when index 2 is below 200 and index 0 is below 500.
                // States 0/1 swap orange and green when only index 0 is below 500. State 5 has no
                // case in Draw, so no LED is lit.
                if (airComp.CG[2, num] < 200f && airComp.CG[0, num] < 500f)
                    graphInt = graphInt == 2 ? 3 : 2;
                else if (airComp.CG[0, num] < 500f)
                    graphInt = graphInt == 1 ? 0 : 1;
                else
                    graphInt = 5;

                // Both incident flags are cleared here, before the incident checks below, so on an
                // active outlet those checks always see false; only an inactive outlet acts on a
                // set flag.
                toxicincident = false;
                co2incident = false;
                var flag = false;
                var flag2 = false;
                var num2 = airComp.CG[0, num];
                if (num2 < 1000f)
                {
                    // num2 goes to PullGas by ref with a 1000 cap and the chosen flow rate;
                    // comparing the old and new cell values shows whether this pass added gas.
                    SiphonWokers.PullGas(gasPipe, 0, ref num2, 1000f, GasGridID, Map, flowRate);
                    flag = airComp.CG[0, num] < num2;
                    airComp.CG[0, num] = num2;
                }

                // num3 keeps the cell's value from before the pull, so the puff size below uses
                // the level at the start of the pass.
                var num3 = airComp.CG[2, num];
                var num4 = num3;
                if (num3 < 1000f)
                {
                    SiphonWokers.PullGas(gasPipe, 2, ref num4, 1000f, GasGridID, Map, flowRate);
                    flag2 = airComp.CG[2, num] < num4;
                    airComp.CG[2, num] = num4;
                }

                var num5 = airComp.CG[1, num];
                // Index 1 is only topped up to 25, not to the 1000 cap used for indices 0 and 2.
                if (num5 < 25f)
                {
                    SiphonWokers.PullGas(gasPipe, 1, ref num5, 25f, GasGridID, Map, flowRate);
                    airComp.CG[1, num] = num5;
                }

                // Puff size falls from 2 to 1 as gas index 2 rises to 1000.
                puff = 2f - num3 / 1000f;
                if ((flag || flag2) && puff > 0f) huffingAndPuffing = true;
            }

            // 4 lights both LEDs green, but Draw lights LEDs only while the outlet is active.
            if (!Active) graphInt = 4;

            if (toxicincident)
            {
                // Each pass during a toxic incident adds 100 of index 4 gas to the cell, capped at
                // 1000.
                airComp.CG[4, num] = Mathf.Min(airComp.CG[4, num] + 100f, 1000f);
                graphInt = graphInt == 2 ? 3 : 2;
            }

            if (co2incident)
            {
                graphInt = graphInt == 2 ? 3 : 2;
                var num6 = airComp.CG[1, num];
                if (num6 < 1000f)
                {
                    // A CO2 incident pulls index 1 toward 1000 at a fixed rate of 1000, ignoring
                    // the flowRate setting.
                    SiphonWokers.PullGas(gasPipe, 1, ref num6, 1000f, GasGridID, Map, 1000f);
                    airComp.CG[1, num] = num6;
                }
            }

            Map.mapDrawer.MapMeshDirty(Position, MapMeshFlag.Things);
        }
    }

    public override string GetInspectString()
    {
        if (!Spawned) return "";

        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine(base.GetInspectString());
        // flowRate uses a 0..1000 scale, so a rate of 700 is shown as 70.0%.
        stringBuilder.AppendLine("Flow rate: " + ((float)flowRate / 1000f).ToStringPercent("0.0"));
        return stringBuilder.ToString().TrimEndNewlines();
    }


    public override IEnumerable<Gizmo> GetGizmos()
    {
        foreach (var c in base.GetGizmos())
        {
            yield return c;
        }

        // Each press moves the rate by 100, which is 10% of the range, and the two buttons clamp
        // it to 0 and 1000; the new value floats up as text.
        var command_Action = new Command_Action
        {
            defaultLabel = "-10%",
            defaultDesc = "-10% Flow rate",
            hotKey = KeyBindingDefOf.Misc2,
            icon = ContentFinder<Texture2D>.Get("UI/slowAir"),
            action = delegate
            {
                SoundDefOf.Click.PlayOneShotOnCamera();
                flowRate = Mathf.Max(flowRate - 100f, 0f);
                MoteMaker.ThrowText(DrawPos, Map, ((float)flowRate / 1000f).ToStringPercent("0.0"));
            }
        };
        yield return command_Action;
        var command_Action2 = new Command_Action
        {
            defaultLabel = "+10%",
            defaultDesc = "+10% Flow rate",
            hotKey = KeyBindingDefOf.Misc1,
            icon = ContentFinder<Texture2D>.Get("UI/fastAir"),
            action = delegate
            {
                SoundDefOf.Click.PlayOneShotOnCamera();
                flowRate = Mathf.Min(flowRate + 100f, 1000f);
                MoteMaker.ThrowText(DrawPos, Map, ((float)flowRate / 1000f).ToStringPercent("0.0"));
            }
        };
        yield return command_Action2;
    }
}
