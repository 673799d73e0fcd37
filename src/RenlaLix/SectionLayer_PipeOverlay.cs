/*
 * Base section layer for one pipe type, water by default; subclasses switch it to air or sewage.
 * It draws only while a build or removal designator for that pipe type is selected, or in air mode
 * while the hygiene component asks for heating to be shown. Each time it draws, it also draws the
 * matching layers of other maps on the same world tile. Regenerate prints the pipe comps in this
 * section, plus floor markers for cells of nets from those other maps.
 */
using System;
using System.Linq;
using UnityEngine;
using Verse;

namespace RenlaLix
{
	internal abstract class SectionLayer_PipeOverlay : SectionLayer
	{
		public PipeType mode;

		public SectionLayer_PipeOverlay(Section section) : base(section)
		{
            mode = PipeType.Water;
            relevantChangeTypes = MapMeshFlag.Things;
		}

		/// <summary>
		/// For every other map on this tile, draws the finalized, enabled submeshes of same-mode
		/// overlay layers in its visible sections; a matching layer that is not visible ends the
		/// whole call.
		/// </summary>
		public void DrawAllTileOverlays()
		{
			if (!Visible)
			{
				return;
			}
			foreach (var map in Find.Maps)
            {
                if (map != base.Map && map.Tile == base.Map.Tile)
				{
					foreach (var current in map.mapDrawer.VisibleSections)
					{
						foreach (var current2 in map.mapDrawer.sections[current.x, current.z].layers)
						{
							if (current2 is SectionLayer_PipeOverlay overlay && overlay.mode == mode)
							{
								if (!current2.Visible)
								{
									return;
								}
								for (var i = 0; i < current2.subMeshes.Count; i++)
								{
									var layerSubMesh = current2.subMeshes[i];
									if (layerSubMesh.finalized && !layerSubMesh.disabled)
									{
										// Drawn at the origin with no rotation, because the
										// printed planes already carry map positions.
										Graphics.DrawMesh(layerSubMesh.mesh, Vector3.zero, Quaternion.identity, layerSubMesh.material, 0);
									}
								}
							}
						}
					}
				}
			}
		}

		public override void DrawLayer()
		{
			// An air-con unit that is selected asks for its duct net to be shown.
			if (mode == PipeType.Air && DubUtils.Hygiene(Map).MarkHeatingForDraw)
			{
				this.DrawAllTileOverlays();
				base.DrawLayer();
			}
			if (Find.DesignatorManager.SelectedDesignator is Designator_Build des)
			{
				// The build designator counts only if the placed def has pipe properties of this
				// mode.
				if (des.PlacingDef is ThingDef def && def.comps.OfType<CompProperties_Pipe>().Any(x => x.mode == this.mode))
				{
					this.DrawAllTileOverlays();
					base.DrawLayer();
				}
			}
			if (Find.DesignatorManager.SelectedDesignator is Designator_RemovePlumbing des2)
			{
				// The removal designator counts only if its removal def's pipe properties match
				// this mode.
				if (des2.RemovalMode.GetCompProperties<CompProperties_Pipe>().mode == this.mode)
				{
					this.DrawAllTileOverlays();
					base.DrawLayer();
				}
			}
		}

		public override void Regenerate()
		{
			ClearSubMeshes(MeshParts.All);
            // Cells of nets from other maps on the tile get a floor marker here, but only inside
            // this section and where this map's pipe grid has a zone of this mode.
            foreach (PlumbingNet plumbingNet in PlumbingNet.AllTileNets(Map.Tile).Where((PlumbingNet x) => x.MapComp.map != Map))
            {
				foreach (var current in plumbingNet.cells)
				{
					if (section.CellRect.Contains(current))
					{
						if (DubUtils.PipeNet(Map).ZoneAt(current, this.mode))
						{
							Printer_Plane.PrintPlane(this, current.ToVector3ShiftedWithAltitude(AltitudeLayer.MetaOverlays), Vector2.one, GraphicsCache.PipeFloorConnect, 0f, false, null, null, 0.01f, 0f);
						}
					}
				}
			}

			foreach (var current3 in this.section.CellRect)
			{
				foreach (var current4 in GridsUtility.GetThingList(current3, Map))
				{
					if ((current4 as ThingWithComps)?.GetComps<CompPipe>().FirstOrDefault(x => x.mode == mode) is CompPipe comp)
					{
						// Things larger than one cell print only from the cell at their Position,
						// so they are not drawn twice.
						if (current4.Position.x != current3.x || current4.Position.z != current3.z)
						{
							continue;
						}

						comp.PrintForOverlay(this, 1f);
					}
				}
			}
			// Finalizes whatever was printed; on an empty section this still produces empty
			// meshes.
			base.FinalizeMesh(MeshParts.All);
		}
	}
}
