/*
 * Pipe overlay layer in air-duct mode, rebuilt when things change.
 */
namespace RenlaLix
{
	using Verse;

	internal class SectionLayer_AirDuctOverlay : SectionLayer_PipeOverlay
	{
		public SectionLayer_AirDuctOverlay(Section section) : base(section)
		{
			this.mode = PipeType.Air;
            relevantChangeTypes = MapMeshFlag.Things;
		}
	}
}
