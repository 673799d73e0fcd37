/*
 * Chooses one sub-graphic from a thing's stack count.
 */
using UnityEngine;
using Verse;

namespace RenlaLix;

public class Graphic_StackCountTech : Graphic_Collection
{
    public Graphic SubGraphicFor(Thing thing)
    {
        // With three sub-graphics, a stack of 5 picks index 2 and a stack of 0 picks index 0.
        return subGraphics[Mathf.Clamp(thing.stackCount, 1, subGraphics.Length) - 1];
    }
}
