/*
 * Section layer whose constructor sets the inherited pipe overlay mode to Water.
 */
namespace RenlaLix
{
	using Verse;

	internal class SectionLayer_WaterPipeOverlay : SectionLayer_PipeOverlay
	{
		public SectionLayer_WaterPipeOverlay(Section section) : base(section)
		{
			this.mode = PipeType.Water;
		}
	}
}
