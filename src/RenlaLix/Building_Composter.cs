/*
 * Holds compost material up to Capacity by count. AddMaterial adds the whole stack to compostCount
 * and destroys the thing, and the count is saved.
 */
using Verse;

namespace RenlaLix;

public class Building_Composter : Building
{
    public const int Capacity = 25;

    public int compostCount;

    public int SpaceLeftForCompostingMaterial => Capacity - compostCount;

    public void AddMaterial(Thing material)
    {
        compostCount += material.stackCount;
        material.Destroy();
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref compostCount, "compostCount");
    }
}
