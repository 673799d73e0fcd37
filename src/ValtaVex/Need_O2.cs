/*
 * Models a pawn's air need and its effect on health. Each need interval, NeedInterval picks one
 * air source: a transport ship's tank, the pawn's suit, or its map cell through MapComponent_Air.
 * It refills the o2, co2, n2 and co fractions from that source, uses up air at a rate set by sleep
 * and job, then calls UpdateBloodLevels. Need_Seeker moves CurLevel toward CurInstantLevel, the
 * clamped o2 fraction. UpdateBloodLevels turns the fractions into a pressure figure and drives
 * hidden hediffs, damage and toxic buildup, stopping as soon as the pawn dies.
 */
using UnityEngine;
using Verse;
using RimWorld;
using System;
using System.Collections.Generic;
using Verse.AI;

namespace ValtaVex
{
	public class Need_O2 : Need_Seeker
	{
        /// <summary>
        /// Cached air component of the pawn's map, fetched again in NeedInterval when it is null or
        /// belongs to another map.
        /// </summary>
        public MapComponent_Air airComp;
        /// <summary>
        /// Fractions of the air breathed in the last interval. NeedInterval zeroes all four and
        /// refills them from a single source, so no value carries over between intervals.
        /// </summary>
        public float o2 = 1f;
        public float co2 = 0f;
        public float n2;
        public float co = 0f;
        /// <summary>
        /// Tick at which o2 last exceeded CurLevel. GainingO2 stays true for 10 ticks after it, and
        /// the starting value of -999 makes it false.
        /// </summary>
        public int lastGainTick = -999;
        /// <summary>
        /// Pressure from the last UpdateBloodLevels, from 0 to 14.69. The value -1 means none yet,
        /// and the first comparison then sees no change.
        /// </summary>
        private float PSI = -1;
		public override void ExposeData()
		{
			base.ExposeData();
			Scribe_Values.Look<float>(ref o2, "o2", 1f, false);
            Scribe_Values.Look<float>(ref co2, "co2", 0f, false);
            Scribe_Values.Look<float>(ref n2, "n2", 1f, false);
            Scribe_Values.Look<float>(ref co, "co", 0f, false);
            Scribe_Values.Look<float>(ref PSI, "PSI", 14f, false);
        }
        public Need_O2(Pawn pawn) : base(pawn)
		{
            this.threshPercents = new List<float>();
            this.threshPercents.Add(0.85f);
            this.threshPercents.Add(0.8f);
            this.threshPercents.Add(0.7f);
            this.threshPercents.Add(0.5f);
        }
		public override float CurInstantLevel
		{
			get
			{
				return Mathf.Clamp01(o2);
			}
		}
		/// <summary>
		/// Buckets CurLevel rather than the instant o2, so the category lags behind the air: 0.75
		/// is Low and 0.45 is Hypoxia.
		/// </summary>
		public O2Category CurCategory
		{
			get
			{
				if (this.CurLevel < 0.5f)
				{
					return O2Category.Hypoxia;
				}
				if (this.CurLevel < 0.7f)
				{
					return O2Category.VeryLow;
				}
				if (this.CurLevel < 0.8f)
				{
					return O2Category.Low;
				}
                return O2Category.Safe;
            }
		}
		private float FallPerTick
		{
			get
			{
				return 0.000010000001f;
			}
		}
		private bool GainingO2
		{
			get
			{
				return Find.TickManager.TicksGame < this.lastGainTick + 10;
			}
		}
        public override void SetInitialLevel()
        {
            this.CurLevel = 1f;
        }
        private float heatPushMaxTemperature = 50f;
        private float heatPerSecond = 1f;
        private float heatPushMinTemperature;
        /// <summary>
        /// Heat is pushed only while the pawn or its holder is spawned and the ambient temperature
        /// is strictly between heatPushMinTemperature (0 unless set) and 50.
        /// </summary>
        protected virtual bool ShouldPushHeatNow
        {
            get
            {
                if (!this.pawn.SpawnedOrAnyParentSpawned)
                {
                    return false;
                }
                float ambientTemperature = this.pawn.AmbientTemperature;
                return ambientTemperature < this.heatPushMaxTemperature && ambientTemperature > this.heatPushMinTemperature;
            }
        }
        public override void NeedInterval()
        {
            base.NeedInterval();
            if (this.ShouldPushHeatNow)
            {
                GenTemperature.PushHeat(this.pawn.PositionHeld, this.pawn.MapHeld, this.heatPerSecond);
            }
            // A pawn loaded in a transporter whose parent is a Fleet_ShipBuilding breathes from
            // that ship. Any other unspawned pawn is skipped.
            Fleet_ShipBuilding fleet_ShipBuilding = null;
            CompTransporter compTransporter = this.pawn.ParentHolder as CompTransporter;
            if (compTransporter != null)
            {
                Fleet_ShipBuilding fleet_ShipBuilding2 = compTransporter.parent as Fleet_ShipBuilding;
                if (fleet_ShipBuilding2 != null)
                {
                    fleet_ShipBuilding = fleet_ShipBuilding2;
                }
            }
            if (fleet_ShipBuilding == null && !pawn.Spawned) return;

            if (airComp == null)
            {
                if (this.pawn.Map != null)
                airComp = this.pawn.Map.GetComponent<MapComponent_Air>();
            }
            else if (this.pawn.Map != null && airComp.map != this.pawn.Map)
            {
                airComp = this.pawn.Map.GetComponent<MapComponent_Air>();
            }

            // Base air use is 15 with a time factor of 6. Sleep lowers this to 9.8 and 3, and the
            // listed strenuous jobs add 5.2 and 3. An awake miner therefore uses 20.2 and 9.
            float usage = 15;
            float time = 6;

            if (!RestUtility.Awake(pawn))
            {
                usage = usage - 5.2f;
                time = time - (6 * .5f);
            }

            if (pawn.CurJob != null)
            {
                JobDef d = pawn.CurJobDef;
                if (d == JobDefOf.AttackMelee || d == JobDefOf.AttackStatic || d == JobDefOf.BeatFire || d == JobDefOf.HaulToCell || d == JobDefOf.HaulToContainer || d == JobDefOf.FinishFrame || d == JobDefOf.Mine)
                {
                    usage = usage + 5.2f;
                    time = time + (6 * .5f);
                }
            }

            co = 0;
            o2 = 0;
            co2 = 0;
            n2 = 0;
            Apparel_EVAsuit oxy;
            bool suitedUp = DubUtils.SuitedUp(pawn, out oxy);

            if (fleet_ShipBuilding != null)
            {
                // An unsuited pawn, or any pawn whose ship still has oxygen, breathes cabin air.
                // Nitrogen is full, oxygen is all or nothing by O2pc, and the tank's first
                // compound is drained by usage in either case.
                if ((!suitedUp || fleet_ShipBuilding.O2pc > 0))
                {
                    co = 0;
                    co2 = 0;
                    n2 = 1;
                    o2 = 0;
                    if (fleet_ShipBuilding.O2pc > 0) o2 = 1;

                    fleet_ShipBuilding.o2AirTank.compound[0] -= usage;
                }
                else
                {
                    // A suited pawn in a ship without oxygen breathes from the suit, and the
                    // suit's pressure percentage goes into n2.
                    co = 0f;
                    o2 = oxy.getPercentO2;
                    co2 = oxy.getPercentCO2;
                    n2 = oxy.getPercentPSI;
                    oxy.useAir(usage, time);
                }
            }
            else
            {
                // Cell air is used when there is no suit, or when the suit is below 80% oxygen and
                // the pawn's cell has safe air. Otherwise the suit supplies the air.
                if (!suitedUp || (oxy.getPercentO2 < .8f && airComp.safeAir(pawn.Position)))
                {
                    int num = this.pawn.Map.cellIndices.CellToIndex(this.pawn.Position);
                    o2 = airComp.checkCell(num, 0);
                    co2 = airComp.checkCell(num, 1);
                    n2 = airComp.checkCell(num, 2);
                    co = airComp.checkCell(num, 4);

                    if (this.airComp == null)
                    {
                        this.airComp = pawn.MapHeld.GetComponent<MapComponent_Air>();
                    }
                    var num2 = this.pawn.MapHeld.cellIndices.CellToIndex(this.pawn.Position);
                    this.airComp.breath(num2, usage, time);
                    // Any one bad reading sends an undrafted pawn to a safe side of a nearby
                    // airlock, as an ordered job that replaces its current one.
                    if (o2 <= .5f || co2 >= .5f || n2 <= .2f || co >= .5f)
                    {
                        if (!pawn.Drafted && FindSafeAir(out var door))
                        {
                            JobDef jobDef = DefDatabase<JobDef>.GetNamed("FindSafeAir");
                            Job job = new Job(jobDef, door);
                            pawn.jobs.TryTakeOrderedJob(job, JobTag.Misc);
                        }
                    }
                }
                else
                {
                    co = 0f;
                    o2 = oxy.getPercentO2;
                    co2 = oxy.getPercentCO2;
                    n2 = oxy.getPercentPSI;
                    oxy.useAir(usage, time);
                }
            }

            UpdateBloodLevels();
        }

        /// <summary>
        /// An airlock qualifies when at least one of its cardinal neighbours is both standable and
        /// has safe air.
        /// </summary>
        public bool checkDoor(Thing x)
        {
            for (var j = 0; j < 4; j++)
            {
                var pos2 = x.Position + GenAdj.CardinalDirections[j];
                if (GenGrid.Standable(pos2, pawn.Map) && this.airComp.safeAir(pos2))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Finds the closest airlock the pawn can reach within 10 cells that passes checkDoor, then
        /// returns its first cardinal neighbour with safe air. When it returns false, res is left
        /// at default.
        /// </summary>
        private bool FindSafeAir(out IntVec3 res)
        {
            res = default;
            ThingRequest thingReq = ThingRequest.ForDef(DubDef.Airlock);
            Thing thing = GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, thingReq, PathEndMode.OnCell,
                TraverseParms.For(pawn), 10f, (Thing x) => checkDoor(x));
            if (thing != null)
            {
                for (var i = 0; i < 4; i ++)
                {
                    if (airComp.safeAir(thing.Position + GenAdj.CardinalDirections[i]))
                    {
                        res = thing.Position + GenAdj.CardinalDirections[i];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Makes sure the hediff exists by seeding it at 0.01 severity, hides it, and eases its
        /// severity toward the target rather than setting it outright. Returns whether the pawn is
        /// dead so the caller can stop.
        /// </summary>
        public bool HediffAdjuster(HediffDef def, float to)
        {
            var hediff = this.pawn.health.hediffSet.GetFirstHediffOfDef(def);
            if (hediff == null)
            {
                HealthUtility.AdjustSeverity(pawn, def, .01f);
                hediff = this.pawn.health.hediffSet.GetFirstHediffOfDef(def);
            }

            if (hediff != null)
            {
                hediff.visible = false;
                hediff.Severity = hediff.Severity.FInterpTo(to, 1, .4f);
            }

            return pawn.Dead;
        }
        public void UpdateBloodLevels()
        {
            var prevPSI = PSI;
            // Oxygen maps to 0..4.69 and nitrogen to 0..10, both clamped. Full air gives 14.69,
            // nitrogen alone gives 10, and vacuum gives 0.
            PSI = GenMath.LerpDoubleClamped(0, 1, 0, 4.69f, o2) + GenMath.LerpDoubleClamped(0, 1, 0, 100 * 0.10f, n2);
            if (prevPSI < 0) prevPSI = PSI;

            if (o2 > this.CurLevel) lastGainTick = Find.TickManager.TicksGame;

            // Each step returns if the pawn died. Oxygen saturation targets 1 - CurLevel, so a
            // CurLevel of 0.7 aims at 0.3.
            if (HediffAdjuster(DubDef.o2saturation, GenMath.LerpDoubleClamped(0, 1, 1, 0, this.CurLevel))) return;
            if (HediffAdjuster(DubDef.co2Saturation, co2)) return;

            // The target is 1 at zero pressure and 0 at 14.69. For example, a PSI of 10 gives
            // about 0.32.
            var val = GenMath.LerpDoubleClamped(0, 14.69f, 1, 0, PSI);
            if (HediffAdjuster(DubDef.Decompression, val)) return;

            // A pressure swing above 7 between intervals, such as 14.69 to 0, deals random
            // ExplosiveDecompression damage to every ear and every lung.
            if (Mathf.Abs(PSI - prevPSI) > 7)
            {
                DamageDef damageDef = DefDatabase<DamageDef>.GetNamed("ExplosiveDecompression");
                foreach (var bp2 in pawn.RaceProps.body.GetPartsWithDef(DefDatabase<BodyPartDef>.GetNamed("Ear")))
                {
                    int dmg = Rand.Range(5, 14);
                    var dmgI = new DamageInfo(damageDef, dmg, 0f, -1f, null, bp2, null,
                        DamageInfo.SourceCategory.ThingOrUnknown, null, true, true);
                    this.pawn.TakeDamage(dmgI);
                }
                foreach (var bp2 in pawn.RaceProps.body.GetPartsWithDef(DefDatabase<BodyPartDef>.GetNamed("Lung")))
                {
                    int dmg = Rand.Range(1, 14);
                    var dmgI = new DamageInfo(damageDef, dmg, 0f, -1f, null, bp2, null,
                        DamageInfo.SourceCategory.ThingOrUnknown, null, true, true);
                    this.pawn.TakeDamage(dmgI);
                }
                if (pawn.Dead) return;
            }

            var hediff = this.pawn.health.hediffSet.GetFirstHediffOfDef(DubDef.Decompression);
            // Above 0.8 severity, decompression deals a flat 4 damage each interval with no body
            // part chosen.
            if (hediff != null && hediff.Severity > .8f)
            {
                var dmgI = new DamageInfo(DefDatabase<DamageDef>.GetNamed("Decompressed"), 4, 0f, -1f, null, null, null,
                    DamageInfo.SourceCategory.ThingOrUnknown, null, true, true);
                this.pawn.TakeDamage(dmgI);

                if (pawn.Dead) return;
            }

            // Any carbon monoxide adds about 0.0029 toxic buildup each interval, scaled by
            // ToxicSensitivity and a random factor from 0.85 to 1.15. It does so only while the
            // existing buildup is below the co fraction, so buildup levels off near co.
            if (co > 0)
            {
                var toCheck = 0.0028758333f;
                toCheck *= this.pawn.GetStatValue(StatDefOf.ToxicSensitivity);
                var toy = Mathf.Lerp(0.85f, 1.15f, Rand.Value);
                toCheck *= toy;
                if (!this.pawn.health.hediffSet.HasHediff(HediffDefOf.ToxicBuildup, false))
                {
                    HealthUtility.AdjustSeverity(pawn, HediffDefOf.ToxicBuildup, toCheck);
                }
                else if (this.pawn.health.hediffSet.GetFirstHediffOfDef(HediffDefOf.ToxicBuildup, false).Severity < co)
                {
                    HealthUtility.AdjustSeverity(pawn, HediffDefOf.ToxicBuildup, toCheck);
                }
            }
        }
	}
}
