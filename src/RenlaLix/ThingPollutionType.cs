/*
 * Pairs a thing def with a toxicity value.
 */
using Verse;

namespace RenlaLix;

public class ThingPollutionType
{
    public ThingDef def;

    public float toxicity;
}
