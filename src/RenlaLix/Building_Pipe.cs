/*
 * Draws its graphic from GraphicsCache.pipeDick indexed by its pipe comp's mode, or uses the
 * default graphic when it has no pipe comp.
 */
using Verse;

namespace RenlaLix
{
    public class Building_Pipe : Building
    {
        public override Graphic Graphic => this.TryGetComp<ValtaVex.CompPipe>() is ValtaVex.CompPipe pipe ? ValtaVex.GraphicsCache.pipeDick[(int)pipe.mode] : base.Graphic;
    }
}
