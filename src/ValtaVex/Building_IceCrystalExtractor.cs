/*
 * A building that stores wort as slush up to a capacity of 300 and saves the amount held.
 */
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class Building_IceCrystalExtractor : Building
    {
        public const int Capacity = 300;
        public int slush;

        public float spaceLeft => Capacity - slush;

        public void AddWort(Thing wort)
        {
            // Only what fits is taken. With 280 held and a stack of 50, 20 are split off and
            // destroyed, and 30 remain in the stack.
            var num = Mathf.Min(wort.stackCount, (int)spaceLeft);
            if (num > 0)
            {
                slush += num;
                wort.SplitOff(num).Destroy();
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref slush, "slush");
        }
    }
}
