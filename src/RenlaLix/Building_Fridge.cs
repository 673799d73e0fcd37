/*
 * Keeps food things in a list saved deeply with the building. SpaceLeft is Capacity minus their
 * summed stack counts, e.g. 100 - (60 + 30) = 10.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RenlaLix;

public class Building_Fridge : Building
{
    public const int Capacity = 100;

    public List<Thing> foods = new List<Thing>();

    public int SpaceLeft => Capacity - foods.Sum(x => x.stackCount);

    public bool HasSpace => SpaceLeft > 0;

    public void LoadFood(Thing food)
    {
        foods.Add(food);
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Collections.Look(ref foods, "foods", LookMode.Deep);
    }
}
