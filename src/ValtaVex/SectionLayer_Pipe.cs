/*
 * A map-section overlay that draws the pipes of one PipeType, and only while the player is placing
 * a building that has pipe properties of that same type. Each subclass fixes the mode and asks to
 * be rebuilt when buildings change. Printing hands off to the matching CompPipe's PrintForGrid.
 */
using System.Linq;
using RenlaLix;
using UnityEngine;
using Verse;
using RimWorld;

namespace ValtaVex
{
    public class SectionLayer_Pipe : SectionLayer_Things
    {
		public SectionLayer_Pipe(Section section) : base(section)
		{
		}

		public PipeType mode; 
        public override void DrawLayer()
        {
            Designator selectedDesignator = Find.DesignatorManager.SelectedDesignator;
            if (selectedDesignator is Designator_Build)
            {
                // The def being placed is found by name, and the result is null unless it has a
                // CompProperties_Pipe with this layer's mode, in which case the layer is not
                // drawn.
                var potood = DefDatabase<ThingDef>.GetNamed((selectedDesignator as Designator_Place).PlacingDef.defName, false)?.comps?.OfType<CompProperties_Pipe>()?.FirstOrDefault(x=> x.mode == mode);
                if (potood != null)
                {
					base.DrawLayer();
				}
            }
        }
        public override void TakePrintFrom(Thing t)
        {
            if (t is Building b)
            {
                // A building with no CompPipe of this mode adds nothing to the layer.
                b.GetComps<CompPipe>()?.FirstOrDefault(x=> x.mode == mode)?.PrintForGrid(this);
            }
        }
    }
	public class SectionLayer_HeatPipe : SectionLayer_Pipe
	{
		public SectionLayer_HeatPipe(Section section) : base(section)
		{
			mode = PipeType.Steam;
			// The mesh is left out of the normal map mesh and rebuilt only on Buildings changes.
			// The sibling layers below use the same settings with their own mode.
			this.requireAddToMapMesh = false;
			this.relevantChangeTypes = MapMeshFlag.Buildings;
		}
	}
	public class SectionLayer_CoolingPipe : SectionLayer_Pipe
	{
		public SectionLayer_CoolingPipe(Section section) : base(section)
		{
			mode = PipeType.Cooling;
			this.requireAddToMapMesh = false;
			this.relevantChangeTypes = MapMeshFlag.Buildings;
		}
	}
	public class SectionLayer_HighVoltage : SectionLayer_Pipe
	{
		public SectionLayer_HighVoltage(Section section) : base(section)
		{
			mode = PipeType.HighVoltage;
			this.requireAddToMapMesh = false;
			this.relevantChangeTypes = MapMeshFlag.Buildings;
		}
	}
	public class SectionLayer_SewagePipe : SectionLayer_Pipe
	{
		public SectionLayer_SewagePipe(Section section) : base(section)
		{
			mode = PipeType.Sewage;
			this.requireAddToMapMesh = false;
			this.relevantChangeTypes = MapMeshFlag.Buildings;
		}
	}
	public class SectionLayer_WaterPipe : SectionLayer_Pipe
	{
		public SectionLayer_WaterPipe(Section section) : base(section)
		{
			mode = PipeType.Water;
			this.requireAddToMapMesh = false;
			this.relevantChangeTypes = MapMeshFlag.Buildings;
		}
	}
	public class SectionLayer_GasPipe : SectionLayer_Pipe
	{
		public SectionLayer_GasPipe(Section section) : base(section)
		{
			mode = PipeType.Gas;
			this.requireAddToMapMesh = false;
			this.relevantChangeTypes = MapMeshFlag.Buildings;
		}
	}
}
