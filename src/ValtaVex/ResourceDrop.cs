/*
 * A non-stacking building whose beacon counter rises on each Draw call and wraps from above 60
 * back to 0; LitFam is true while the counter is 51 to 60.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex;

public class ResourceDrop : Building, IBeacon
{
    public int beacon;

    public CompTransporter cargo => GetComp<CompTransporter>();

    public override bool CanStackWith(Thing other)
    {
        return false;
    }


    public bool LitFam()
    {
        return beacon > 50;
    }

    public override void Draw()
    {
        base.Draw();
        beacon++;
        if (beacon > 60) beacon = 0;
    }
}
