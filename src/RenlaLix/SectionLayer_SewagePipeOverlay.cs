/*
 * Pipe overlay layer in sewage mode, rebuilt when things on the map change.
 */
namespace RenlaLix
{
	using Verse;

	internal class SectionLayer_SewagePipeOverlay : SectionLayer_PipeOverlay
	{
		public SectionLayer_SewagePipeOverlay(Section section) : base(section)
		{
			this.mode = PipeType.Sewage;
			this.relevantChangeTypes = MapMeshFlag.Things;
		}
	}
}
