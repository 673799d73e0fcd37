/*
 * Section layer whose constructor sets the inherited pipe overlay mode to Heating.
 */
namespace RenlaLix
{
	using Verse;

	internal class SectionLayer_HeatingPipeOverlay : SectionLayer_PipeOverlay
	{
		public SectionLayer_HeatingPipeOverlay(Section section) : base(section)
		{
			this.mode = PipeType.Heating;
		}
	}
}
