/*
 * Defines two near-identical confirmation windows, one for gas tanks and one for liquid tanks,
 * each asking whether to discard what remains. On Discard, the tank's capacity and compound maps
 * are emptied. They are then refilled with a single entry for the given resource key: the default
 * capacity from the tank's properties, and an amount of 0. The window then closes. Nothing changes
 * if the window is dismissed.
 */
using UnityEngine;
using Verse;

namespace ValtaVex;

public class Dialog_SetGasWarning : Window
{
    protected int Gas;
    protected CompStorageTank parent;

    public Dialog_SetGasWarning(int Gas, CompStorageTank parent)
    {
        this.parent = parent;
        this.Gas = Gas;
        forcePause = true;
        doCloseX = true;
        doCloseButton = true;
        closeOnClickedOutside = true;
        absorbInputAroundWindow = true;
    }

    public override Vector2 InitialSize => new Vector2(400f, 400f);

    public override void DoWindowContents(Rect outRect)
    {
        var rect = outRect.ContractedBy(10f);
        rect.height -= 60f;
        Widgets.DrawMenuSection(rect);
        Widgets.Label(rect.ContractedBy(10f), "Discard the remaining gas in this tank?");
        // The button rectangle is given in absolute window coordinates rather than derived from
        // outRect, so it stays at the same spot whatever the window size.
        if (Widgets.ButtonText(new Rect(130f, 200f, 100, 50), "Discard"))
        {
            // Clearing before Add ensures the maps end up holding only this one key, and Add
            // cannot fail on a duplicate key.
            parent.capacity.Clear();
            parent.capacity.Add(Gas, parent.Props.defaultCapacity);
            parent.compound.Clear();
            parent.compound.Add(Gas, 0f);
            Close();
        }
    }
}

public class Dialog_SetLiquidWarning : Window
{
    protected int Liquid;
    protected CompLiquidTank parent;

    public Dialog_SetLiquidWarning(int Liquid, CompLiquidTank parent)
    {
        this.parent = parent;
        this.Liquid = Liquid;
        forcePause = true;
        doCloseX = true;
        doCloseButton = true;
        closeOnClickedOutside = true;
        absorbInputAroundWindow = true;
    }

    public override Vector2 InitialSize => new Vector2(400f, 400f);

    public override void DoWindowContents(Rect outRect)
    {
        var rect = outRect.ContractedBy(10f);
        rect.height -= 60f;
        Widgets.DrawMenuSection(rect);
        Widgets.Label(rect.ContractedBy(10f), "Discard the remaining liquid in this tank?");
        if (Widgets.ButtonText(new Rect(0f, 0f, 50f, 25f), "Discard"))
        {
            // Same reset as the gas dialog, applied to the liquid tank's maps keyed by Liquid.
            parent.capacity.Clear();
            parent.capacity.Add(Liquid, parent.Props.defaultCapacity);
            parent.compound.Clear();
            parent.compound.Add(Liquid, 0f);
            Close();
        }
    }
}
