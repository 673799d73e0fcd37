/*
 * Estimates how polluted a well's water is by looking at map cells within a radius around it.
 * Every 1500 ticks the level is rebuilt from zero by adding sewage in those cells, a fixed penalty
 * for long toxic fallout, and the toxicity of contaminating terrain and things found there. A text
 * log of the sources is built alongside. The inspect string shows the total as a share of the
 * contamination threshold.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Verse;

namespace RenlaLix
{
    public class CompBaseWell : ThingComp
    {
		/// <summary>
		/// Built once at spawn from Props.Radius and clipped to the map bounds; the tick reads it
		/// and never rebuilds it.
		/// </summary>
		public List<IntVec3> GridArea;
		public float ContaminationThreshold = 50;
		public float Pollution;
		public string PolutionLog = "";

		public CompProperties_WaterInlet Props
        {
            get
            {
				return (CompProperties_WaterInlet)props;
			}
		}

		/// <summary>
		/// The result can go above 100%. Example: sewage 10 plus a terrain of toxicity 15 gives 25
		/// / 50 = 50%, and fallout alone gives 50 / 50 = 100%.
		/// </summary>
		public float PollutionPct => this.Pollution / ContaminationThreshold;

		public override void PostSpawnSetup(bool respawningAfterLoad)
		{
			base.PostSpawnSetup(respawningAfterLoad);
			this.GridArea = GenRadial.RadialCellsAround(this.parent.Position, this.Props.Radius, true).Where(x => x.InBounds(this.parent.Map)).ToList();
		}

		public override string CompInspectStringExtra()
		{
			// Minified wells and lite mode show only the base string.
			if (Settings.LiteMode || this.ParentHolder is MinifiedThing)
            {
				return base.CompInspectStringExtra();
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("PollutionLevel".Translate(PollutionPct.ToStringPercent()));
			return stringBuilder.ToString().TrimEndNewlines();
		}

        public override void CompTick()
        {
            // In lite mode nothing is recomputed, so Pollution and PolutionLog keep their last
            // values.
            if (Settings.LiteMode)
            {
				return;
            }
            // IsHashIntervalTick offsets the interval by the thing's hash, so wells update on
            // different ticks.
            if (this.parent.IsHashIntervalTick(1500))
            {
				StringBuilder stringBuilder = new StringBuilder();
				// Reset here so each pass gives an absolute level, not a running total.
				Pollution = 0;
				MapComponent_Hygiene hygiene = DubUtils.Hygiene(this.parent.Map);
				this.Pollution += hygiene.SewageFrom(GridArea);
				if(Pollution > 0)
                {
					stringBuilder.AppendLine();
					stringBuilder.AppendLine("Sewage contamination");
				}
				Map map = this.parent.Map;
				GameCondition_ToxicFallout toxicFallout = map.GameConditionManager.ActiveConditions.OfType<GameCondition_ToxicFallout>().FirstOrDefault();
				if (toxicFallout != null && toxicFallout.TicksPassed >= 120000f) //Fallout has been here for more than 2 days we start polluting
                {
					this.Pollution += 50;
					stringBuilder.AppendLine();
					stringBuilder.AppendLine("Environment:");
					stringBuilder.AppendLine(" " + toxicFallout.LabelCap);
				}

				List<TerrainPollutionType> Terrains = new List<TerrainPollutionType>();

				foreach (IntVec3 cell in GridArea)
				{
					if (!DefExtensions.TerrainPollitionTypes.NullOrEmpty())
					{
						TerrainDef terrain = cell.GetTerrain(map);
						TerrainPollutionType pollutionType = DefExtensions.TerrainPollitionTypes.FirstOrDefault(x => x.def == terrain);
						// Each terrain type counts once however many cells it covers, so ten cells
						// of one toxic terrain add its toxicity a single time.
						if (pollutionType != null && !Terrains.Contains(pollutionType))
						{
							Terrains.Add(pollutionType);
							this.Pollution += pollutionType.toxicity;
						}
					}
				}

				if(!Terrains.NullOrEmpty())
                {
					stringBuilder.AppendLine();
					stringBuilder.AppendLine("Terrain:");
					foreach (TerrainPollutionType pollutionType in Terrains)
					{
						stringBuilder.AppendLine(" " + pollutionType.def.LabelCap);
					}
				}



				List<ThingPollutionType> Items = new List<ThingPollutionType>();
				foreach (IntVec3 cell in GridArea)
				{
					if (!DefExtensions.ThingPollutionTypes.NullOrEmpty())
					{
						List<Thing> List = cell.GetThingList(map);
						for(int i = 0; i < List.Count; i++)
                        {
							Thing thing = List[i];
							ThingPollutionType pollutionType = DefExtensions.ThingPollutionTypes.FirstOrDefault(x => x.def == thing.def);
							// Things work the same way: one entry per def, whatever the stack or
							// item count.
							if (pollutionType != null && !Items.Contains(pollutionType))
							{
								Items.Add(pollutionType);
								this.Pollution += pollutionType.toxicity;
							}
						}
					}
				}
				if (!Items.NullOrEmpty())
				{
					stringBuilder.AppendLine();
					stringBuilder.AppendLine("Things:");
					foreach (ThingPollutionType pollutionType in Items)
					{
						stringBuilder.AppendLine(" " + pollutionType.def.LabelCap);
					}
				}

				this.PolutionLog = stringBuilder.ToString().TrimEndNewlines();
			}
        }
    }
}
