/*
 * Sets a pipe's mode and binds the settings to CompPipe.
 */
using Verse;

namespace RenlaLix
{
    public class CompProperties_Pipe : CompProperties
    {
        public PipeType mode;

        public CompProperties_Pipe()
        {
            compClass = typeof(CompPipe);
        }
    }
}
