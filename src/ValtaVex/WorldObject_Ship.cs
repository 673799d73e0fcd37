/*
 * World-map ship marker that glides between two fixed world-space points over period ticks and
 * removes itself on arrival; its inspect text is just its name. Unlike the dust storm, Start and
 * End are stored as vectors rather than tiles, so they are saved directly.
 */
using System.Text;
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace ValtaVex;

public class WorldObject_Ship : WorldObject
{
    public UnityEngine.Vector3 End;
    public int period;
    public UnityEngine.Vector3 Start;
    private float traveledPct;

    public string name = "";

    public override Texture2D ExpandingIcon => base.ExpandingIcon;

    public override UnityEngine.Vector3 DrawPos => UnityEngine.Vector3.Slerp(Start, End, traveledPct);

    public override void PostAdd()
    {
        base.PostAdd();
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref period, "period");
        Scribe_Values.Look(ref traveledPct, "traveledPct");
        Scribe_Values.Look(ref Start, "Start");
        Scribe_Values.Look(ref End, "End");
        Scribe_Values.Look(ref name, "name");
    }

    public override void Tick()
    {
        base.Tick();
        // After period ticks the fraction reaches 1 and the ship is removed from the world.
        traveledPct += 1f / period;
        if (traveledPct >= 1f)
        {
            Arrived();
        }
    }

    public override string GetInspectString()
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append(name);
        return stringBuilder.ToString();
    }

    private void Arrived()
    {
        Find.WorldObjects.Remove(this);
    }
}
