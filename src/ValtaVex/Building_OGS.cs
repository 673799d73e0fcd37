/*
 * Powered electrolysis building that pulls water from a pipe net into a buffer and turns it into
 * two gas buffers pushed into a gas pipe. Work happens every 60 ticks, only while power is on and
 * the building is not broken down. The three buffers are saved with the game, and the inspect
 * string shows only the water buffer.
 */
using RimWorld;
using System.Linq;
using RenlaLix;
using Verse;

namespace ValtaVex
{
    public class Building_OGS : Building
    {
        public CompPowerTrader poowa;
        public MapComponent_Air airComp;
        public MapComponent_PipeGrid pipeComp;
        public RenlaLix.CompPipe waterpipe;

        public float h2oBuffer;
        public float o2Buffer;
        public float h2Buffer;
        public CompPipe gasPipe;

        /// <summary>
        /// Comps are cached once on spawn. waterpipe is the RenlaLix water-mode pipe and
        /// gasPipe is the gas-mode pipe.
        /// </summary>
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            this.poowa = base.GetComp<CompPowerTrader>();
            this.airComp = base.Map.GetComponent<MapComponent_Air>();
            this.pipeComp = base.Map.GetComponent<MapComponent_PipeGrid>();
            this.waterpipe = this.GetComps<RenlaLix.CompPipe>().FirstOrDefault((RenlaLix.CompPipe p) => p.mode == RenlaLix.PipeType.Water);
            this.gasPipe = this.GetComps<CompPipe>().FirstOrDefault((CompPipe p) => p.mode == PipeType.Gas);
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref this.h2oBuffer, "h2oBuffer");
            Scribe_Values.Look(ref this.o2Buffer, "o2Buffer");
            Scribe_Values.Look(ref this.h2Buffer, "h2Buffer");
        }

        public override string GetInspectString()
        {
            return base.GetInspectString() + $"\nBuffer: {this.h2oBuffer}";
        }

        public override void Tick()
        {
            base.Tick();
            // All work is gated to one tick in 60 and skipped entirely without power or when
            // broken down.
            if (this.IsHashIntervalTick(60) && poowa.PowerOn && !this.IsBrokenDown())
            {
                // The buffer gains 1 only when the net reports a successful pull, and because the
                // check comes before the add the buffer tops out at 100.
                if (this.h2oBuffer < 100 && waterpipe.pipeNet.PullWater(1f, out _))
                {
                    this.h2oBuffer += 1f;
                }

                // The idle draw is 15, raised to the full basePowerConsumption only on a cycle
                // that converts water.
                poowa.PowerOutput = -15;
                // Each conversion turns 2 water into 10 oxygen and 20 hydrogen; the gas caps are
                // checked before adding, so the buffers can overshoot, for example 999 oxygen
                // becomes 1009.
                if (this.h2oBuffer >= 2 && this.o2Buffer < 1000 && this.h2Buffer < 1000)
                {

                    poowa.PowerOutput = -poowa.Props.basePowerConsumption;

                    this.h2oBuffer -= 2f;

                    this.o2Buffer += 10f;
                    this.h2Buffer += 20f;


                }

                if (o2Buffer > 0)
                {
                    // The buffers go by ref to DistributeGas, so whatever it moves into the gas
                    // pipe leaves the buffer; hydrogen is sent as the BlueSmoke gas type.
                    SiphonWokers.DistributeGas(this.gasPipe, ref this.o2Buffer, (int)GasType.Oxygen, this.airComp);
                }

                if (h2Buffer > 0)
                {
                    SiphonWokers.DistributeGas(this.gasPipe, ref this.h2Buffer, (int)GasType.BlueSmoke, this.airComp);
                }
            }
        }
    }
}
