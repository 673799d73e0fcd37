/*
 * Def extension carrying a water amount and a SeekForThirst flag.
 */
using Verse;

namespace RenlaLix;

public class WaterExt : DefModExtension
{
    public bool SeekForThirst;

    public float water;
}
