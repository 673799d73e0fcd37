/*
 * Keeps a dust value from 0 to 100 for each cell in DustGrid. Every cell is seeded when the map is
 * generated, and during either dust storm weather a few cells per tick are moved toward a target
 * read from Perlin noise. The noise comes from NewStorm. A storm tick creates it lazily when there
 * is none. It is not saved, so a loaded game gets a fresh random pattern with its next storm,
 * while the grid itself is saved.
 */
using System;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Noise;

namespace ValtaVex;

public class MapComp_Dust : MapComponent
{
	private int cycleIndex;
	public GridLayer DustGrid;

	private Perlin rainNoise;

	public static Color irrigationCol = new ColorInt(44, 25, 60, 170).ToColor;

	public MapComp_Dust(Map map) : base(map)
	{
		DustGrid = new GridLayer(map, irrigationCol);
	}

	[DebugAction("ValtaVex", "New DustStorm", actionType = DebugActionType.Action, allowedGameStates = AllowedGameStates.PlayingOnMap)]
	static void Tools(){
		Find.CurrentMap.GetComponent<MapComp_Dust>().NewStorm();
		Find.CurrentMap.weatherManager.TransitionTo(DubDef.DustStorm);
	}

	public CellRect VisibleSections
	{
		get
		{
			var currentViewRect = Find.CameraDriver.CurrentViewRect;
			currentViewRect.ClipInsideMap(map);
			var bottomLeft = map.mapDrawer.SectionCoordsAt(currentViewRect.BottomLeft);
			var topRight = map.mapDrawer.SectionCoordsAt(currentViewRect.TopRight);
			// Handle case where you're completely outside the map (possible with caravan plugin, pressing WASD).
			if (topRight.x < bottomLeft.x || topRight.z < bottomLeft.z)
			{
				return CellRect.Empty;
			}

			return CellRect.FromLimits(bottomLeft.x, bottomLeft.z, topRight.x, topRight.z);
		}
	}

	public override void MapComponentTick()
	{
		base.MapComponentTick();

		if (map.weatherManager.curWeather != DubDef.DustStorm && map.weatherManager.curWeather != DubDef.MajorDustStorm) return;
		if (rainNoise == null)
		{
			NewStorm();
		}

		// About 0.06 percent of the map per tick, rounded up: a 250 by 250 map gives 38 cells, so
		// a full pass takes roughly 1645 ticks.
		int repeatCount = Mathf.CeilToInt(map.Area * 0.0006f);

		int totalCells = map.Area;

		for (int x = 0; x < repeatCount; x++)
		{
			if (cycleIndex >= totalCells)
			{
				// instead of running through ALL cells (expensive), we randomize all cells and start from the front
				cycleIndex = 0;
			}

			IntVec3 c = map.cellsInRandomOrder.Get(cycleIndex);

			// Roofed cells are skipped but still use up one of this tick's slots.
			if (!c.Roofed(map))
			{
				DoCellSteadyEffects(c);
			}

			cycleIndex++;
		}
	}

	private void DoCellSteadyEffects(IntVec3 c)
	{
		// Maps noise from about -1..1 to 0..1, and anything under 0.6 becomes 0, so the target is
		// 0 or at least 60. For example, noise 0.5 gives 0.75 and a target of 75. The cell then
		// moves toward the target by at most 2 per visit.
		float val = rainNoise.GetValue(c);
		val = val + 1;
		val = val * 0.5f;

		if (val < 0.6f)
		{
			val = 0f;
		}
		var current = DustGrid.ValueAt(c);
		var wanted = val * 100f;
		if (current < wanted)
		{
			var count = Mathf.Clamp(current + 2f, 0f, 100f);

			count = Mathf.Min(count, wanted);
			DustGrid.SetAt(c, count, regen: true, setdirty: true, MapMeshFlag.Snow);
		}
		else if (current > wanted)
		{
			var count = Mathf.Clamp(current - 2f, 0f, 100f);
			count = Mathf.Max(count, wanted);
			DustGrid.SetAt(c, count, regen: true, setdirty: true, MapMeshFlag.Snow);
		}
	}

	public void NewStorm()
	{
		// A random seed gives each storm a different dust pattern.
		rainNoise = new Perlin(0.03999999910593033, 2.0, 0.5, 5, Rand.Range(0, 651431), QualityMode.Medium);
	}

	public override void MapGenerated()
	{
		base.MapGenerated();
		foreach (var c in map.AllCells)
		{
			if (rainNoise == null)
			{
				NewStorm();
			}

			float val = rainNoise.GetValue(c);
			// Mars uses the same mapping as storm ticks. The Moon adds 1.5 before halving and
			// clamps to 0..1, so noise 0 gives 75 instead of 0. On other planets the raw noise is
			// scaled by 100.
			if (DubUtils.CurrentPlanet(Planets.Mars))
			{
				val = val + 1;
				val = val * 0.5f;

				if (val < 0.6f)
				{
					val = 0f;
				}
			}

			if (DubUtils.CurrentPlanet(Planets.Moon))
			{
				val = val + 1.5f;
				val = val * 0.5f;

				if (val < 0.6f)
				{
					val = 0f;
				}

				val = Mathf.Clamp01(val);
			}


			float count = (val) * 100f;

			DustGrid.AddAtCapped(c, count, 100f);
		}
	}

	public override void ExposeData()
	{
		base.ExposeData();
		// Loaded deeply, with the map and colour as constructor arguments.
		Scribe_Deep.Look(ref DustGrid, "DustGrid", map, irrigationCol);
	}

	private void RegenSection()
	{
		// Refreshes the dust section layer for each map section in the camera's view.
		var cell = this.VisibleSections;

		foreach (var c in cell)
		{
			DustGrid.RefreshSections(c.x, c.z, typeof(SectionLayer_Dust));
		}
	}
}
