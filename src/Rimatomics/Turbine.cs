/*
 * A building type adding nothing to the base Building class.
 */
using Verse;

namespace Rimatomics
{
    public class Turbine : Building
    {
    }
}
