/*
 * A comp type with no behaviour of its own.
 */
using Verse;

namespace RenlaLix
{
    public class CompWaterTrader : ThingComp
    {
    }
}
