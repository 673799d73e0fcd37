/*
 * Defines map areas the player cannot edit: an abstract base fixes Mutable to false, and four
 * concrete areas for fertilizer, clean water, ocean water and dirty water each supply their own
 * label, overlay color, list priority and unique save ID.
 */
using UnityEngine;
using Verse;

namespace RenlaLix;

public abstract class Area_BaseDBH : Area
{
    public Area_BaseDBH()
    {
    }

    /// <summary>
    /// Mutable is false for every subclass, so the area is not offered for player editing.
    /// </summary>
    public override bool Mutable => false;

    public Area_BaseDBH(AreaManager areaManager)
        : base(areaManager)
    {
    }

    /// <summary>
    /// These get-only auto properties would return null, a default color and 0; all four subclasses
    /// override them.
    /// </summary>
    public override string Label { get; }

    public override Color Color { get; }

    public override int ListPriority { get; }
}

public class Area_Fertilizer : Area_BaseDBH
{
    public Area_Fertilizer()
    {
    }

    public Area_Fertilizer(AreaManager areaManager)
        : base(areaManager)
    {
    }

    /// <summary>
    /// Only this area translates its label; the three water areas return their key text as is.
    /// </summary>
    public override string Label => "Fertilizer".Translate();

    /// <summary>
    /// Same color values as the ocean water area, so the two overlays look alike.
    /// </summary>
    public override Color Color => new Color(0.7f, 0.7f, 0.1f);

    public override int ListPriority => 10000;

    /// <summary>
    /// Returning false keeps this area out of the choices for a pawn's allowed area; the water
    /// areas keep the base behavior.
    /// </summary>
    public override bool AssignableAsAllowed()
    {
        return false;
    }

    public override string GetUniqueLoadID()
    {
        // The suffix differs per class, so IDs stay distinct across area types; an area with ID 3
        // saves as "Area_3_Fertilizer".
        return "Area_" + ID + "_Fertilizer";
    }
}

public class Area_WaterClean : Area_BaseDBH
{
    public Area_WaterClean()
    {
    }

    public Area_WaterClean(AreaManager areaManager)
        : base(areaManager)
    {
    }

    public override string Label => "Area_WaterClean";

    public override Color Color => new Color(0.1f, 0.2f, 1f);

    public override int ListPriority => 10000;

    public override string GetUniqueLoadID()
    {
        // An area with ID 3 saves as "Area_3_Area_WaterClean".
        return "Area_" + ID + "_Area_WaterClean";
    }
}

public class Area_WaterOcean : Area_BaseDBH
{
    public Area_WaterOcean()
    {
    }

    public Area_WaterOcean(AreaManager areaManager)
        : base(areaManager)
    {
    }

    public override string Label => "Area_WaterOcean";

    public override Color Color => new Color(0.7f, 0.7f, 0.1f);

    public override int ListPriority => 10000;

    public override string GetUniqueLoadID()
    {
        return "Area_" + ID + "_Area_WaterOcean";
    }
}

public class Area_WaterDirty : Area_BaseDBH
{
    public Area_WaterDirty()
    {
    }

    public Area_WaterDirty(AreaManager areaManager)
        : base(areaManager)
    {
    }

    public override string Label => "Area_WaterDirty";

    public override Color Color => new Color(1f, 0.4f, 0.1f);

    public override int ListPriority => 10000;

    public override string GetUniqueLoadID()
    {
        return "Area_" + ID + "_Area_WaterDirty";
    }
}
