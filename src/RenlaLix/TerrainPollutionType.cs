/*
 * Pairs a terrain def with a toxicity value.
 */
using Verse;

namespace RenlaLix;

public class TerrainPollutionType
{
    public TerrainDef def;

    public float toxicity;
}
