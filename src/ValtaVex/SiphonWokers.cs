/*
 * Static helpers that move gas or liquid between a component's buffer and tanks on the same
 * network. DistributeWater and DistributeGas spread a buffer evenly across tanks with free space.
 * PullGas and PullLiquid siphon from tanks into a buffer up to a cap, and PullGasFromCell draws
 * gas from a single map cell. The static lists tanks and storagetanks are scratch lists shared
 * between calls, refilled at the start and cleared at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    internal static class SiphonWokers
    {
		public static List<RenlaLix.CompWaterStorage> tanks = new List<RenlaLix.CompWaterStorage>();
		public static List<CompStorageTank> storagetanks = new List<CompStorageTank>();

		public static void DistributeWater(ref float h2oBuffer, RenlaLix.CompPipe waterpipe)
		{
			if (h2oBuffer <= 0)
				return;
			if(waterpipe == null)
			{
				Log.Error("null pipe");
				return;
			}
			// Only water towers that still have free space take part.
			tanks = waterpipe.pipeNet.WaterTowers.Where(x=> x.space > 0).ToList();
			while (tanks.Any() && h2oBuffer > 0f)
			{
				// Each round fills every tank by the smallest free space, capped at an even share.
				// For example, with a buffer of 90 and spaces of 10, 50 and 100, the first round
				// gives y = 10 and leaves 60 in the buffer. The full tank then drops out, and the
				// next round gives y = min(40, 30) = 30, which empties the buffer.
				float y = tanks.Min(x => x.space);
				y = Mathf.Min(y, h2oBuffer / tanks.Count);
				if (y <= 0)
					break;
				foreach (RenlaLix.CompWaterStorage tank in tanks)
				{
					tank.WaterStorage += y;
					h2oBuffer -= y;
				}
				// Dropping full tanks is what ends the loop, and the y <= 0 check stops it when no
				// progress is possible.
				tanks.RemoveAll(x => x.space <= 0);
			}
			tanks.Clear();
		}
		public static void DistributeGas(this CompPipe pipe, ref float gasBuffer, int Gas, MapComponent_Air airComp = null)
		{
			try
			{
				if (airComp == null)
					airComp = pipe.parent.Map.GetComponent<MapComponent_Air>();
				// Only tanks on this pipe's GridID with room for this gas index take part. airComp
				// is read from the pipe's map when the caller does not pass it.
				storagetanks = airComp.StorageTanks.Where(x => x.pipeComp.GridID == pipe.GridID && x.space(Gas) > 0).ToList();
				while (storagetanks.Any() && gasBuffer > 0f)
				{
					float y = storagetanks.Min(x => x.space(Gas));
					y = Mathf.Min(y, gasBuffer / storagetanks.Count);
					if (y <= 0)
						break;
					foreach (CompStorageTank tank in storagetanks)
					{
						tank.compound[Gas] += y;
						gasBuffer -= y;
					}
					storagetanks.RemoveAll(x => x.space(Gas) <= 0);
				}
				storagetanks.Clear();
			}
			catch (Exception ex)
			{
				// Exceptions are logged and not rethrown, so gasBuffer keeps whatever was already
				// moved before the failure.
				Log.Error($"DistributeGas exception buffer:{gasBuffer} Gas:{Gas} airComp:{airComp}\n" + ex);
			}
		}
		public static void PullGasFromCell(this MapComponent_Air grid, int gas, ref float buffer, float bufferMax, IntVec3 cell, float flowRate = 1000f)
		{
			float emptySpace = bufferMax - buffer;
			if (flowRate <= 0 || emptySpace <= 0)
				return;
			int index = grid.map.cellIndices.CellToIndex(cell);
			float pca = grid.CG[gas, index];
			if (pca > 0)
			{
				// The amount moved is the smallest of the cell's gas, the flowRate and the
				// buffer's free space. For example, with 5 gas in the cell and 3 free, 3 is moved.
				float num1 = Mathf.Min(new float[] { pca, flowRate, emptySpace});
				grid.CG[gas, index] -= num1;
				buffer += num1;
			}
		}
		public static IEnumerable<CompStorageTank> AllStorageTanks(PipeType pipe, Map map, int gridID, int gas)
		{
			// Lazily yields tanks on colonist buildings that hold this gas and whose CompPipe of
			// the given type is on gridID.
			foreach (Building b in map.listerBuildings.allBuildingsColonist)
			{
				IEnumerable<CompStorageTank> l = b.GetComps<CompStorageTank>();
				foreach (CompStorageTank storageTank in l)
				{
					if (storageTank.hasGas(gas))
					{
						CompPipe c = storageTank.parent.GetComps<CompPipe>().FirstOrDefault(x=> x.mode == pipe);
						if (c != null && c.GridID == gridID)
						{
							yield return storageTank;
						}
					}
				}
			}
		}
		public static void PullGas(CompPipe pipe, int gas, ref float buffer, float bufferMax, int grid, Map map, float flowRate = 1000f)
		{
			if (flowRate <= 0 || buffer >= bufferMax)
				return;
			// Candidate tanks are gas-type pipes on the grid, shuffled so that draws do not always
			// hit the same tank first.
			List<CompStorageTank> storageTanks = AllStorageTanks(PipeType.Gas, map, grid, gas).InRandomOrder().ToList();
			if (storageTanks.NullOrEmpty())
				return;
			// The target is buffer + flowRate clamped to bufferMax. For example, a buffer of 20
			// with a flow of 1000 and a max of 100 gives 100. Each pass siphons the remaining need
			// from the first tank that still has gas and adds the returned amount to the buffer.
			float requested = Mathf.Clamp(buffer + flowRate, 0, bufferMax);
			while (buffer < requested)
			{
				CompStorageTank storageTank = storageTanks.FirstOrDefault(x => x.Gas(gas) > 0);
				if (storageTank == null)
					break;

				float num1 = requested - buffer;
				float num2 = storageTank.siphon(gas, num1);
				buffer += num2;
			}
		}
		public static IEnumerable<CompLiquidTank> AllLiquidTanks(PipeType pipe, Map map, int gridID, int liquid)
		{
			foreach (Building b in map.listerBuildings.allBuildingsColonist)
			{
				IEnumerable<CompLiquidTank> l = b.GetComps<CompLiquidTank>();
				foreach (CompLiquidTank storageTank in l)
				{
					if (storageTank.hasLiquid(liquid))
					{
						CompPipe c = storageTank.parent.GetComps<CompPipe>().FirstOrDefault(x => x.mode == pipe);
						if (c != null && c.GridID == gridID)
						{
							yield return storageTank;
						}
					}
				}
			}
		}
		public static void PullLiquid(CompPipe pipe, int liquid, ref float buffer, float bufferMax, int grid, Map map, float flowRate = 1000f)
		{
			if (flowRate <= 0 || buffer >= bufferMax)
				return;
			// Works like PullGas, but tanks are matched by the caller pipe's own mode.
			List<CompLiquidTank> storageTanks = AllLiquidTanks(pipe.mode, map, grid, liquid).InRandomOrder().ToList();
			if (storageTanks.NullOrEmpty())
				return;
			float requested = Mathf.Clamp(buffer + flowRate, 0, bufferMax);
			while (buffer < requested)
			{
				CompLiquidTank storageTank = storageTanks.FirstOrDefault(x => x.Liquid(liquid) > 0);
				if (storageTank == null)
					break;

				float num1 = requested - buffer;
				float num2 = storageTank.siphon(liquid, num1);
				buffer += num2;
			}
		}
	}
}
