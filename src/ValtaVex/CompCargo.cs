/*
 * Turns a transporter comp into a cargo crate whose contents are rolled from the CargoContentsDef
 * on its parent's def. When the parent is first made, PostPostMake calls RegenCrate. RegenCrate
 * empties the container, tints the parent with the def's cargo code colour, and adds each listed
 * thing that passes its chance roll. On spawn the parent is given to the player faction and the
 * mass capacity override is set to -1. While nothing is held, the label gets an " Empty" suffix.
 */
using RimWorld;
using Verse;

namespace ValtaVex;

public class CompCargo : CompTransporter
{
    protected bool contentsKnown = true;

    public override void PostDeSpawn(Map map)
    {
        // A message appears only when CancelLoad reports a cancellation and there is either no
        // shuttle or a permit shuttle; max1PerGroup picks the singular wording.
        if (CancelLoad(map))
            if (Shuttle == null || Shuttle.permitShuttle)
            {
                if (Props.max1PerGroup)
                    Messages.Message("MessageTransporterSingleLoadCanceled_TransporterDestroyed".Translate(),
                        MessageTypeDefOf.NegativeEvent);
                else
                    Messages.Message("MessageTransportersLoadCanceled_TransporterDestroyed".Translate(),
                        MessageTypeDefOf.NegativeEvent);
            }
    }

    /// <summary>
    /// Null when the parent's def is not a CargoContentsDef, so RegenCrate without an argument then
    /// leaves the container empty.
    /// </summary>
    public CargoContentsDef cargoDef => parent.def as CargoContentsDef;

    public bool HasAnyContents => innerContainer.Count > 0;

    public bool CanOpen => HasAnyContents;

    public override void PostSpawnSetup(bool respawningAfterLoad)
    {
        base.PostSpawnSetup(respawningAfterLoad);
        parent.factionInt = Faction.OfPlayer;
        massCapacityOverride = -1f;
    }

    public override string TransformLabel(string label)
    {
        if (GetDirectlyHeldThings().Any) return base.TransformLabel(label);

        return base.TransformLabel(label) + " Empty";
    }

    public override void PostPostMake()
    {
        base.PostPostMake();
        RegenCrate();
    }

    public void RegenCrate(CargoContentsDef def = null)
    {
        if (innerContainer == null)
        {
            Log.Warning("null container");
            return;
        }

        // Existing contents are destroyed rather than dropped, so regenerating replaces whatever
        // the crate held.
        innerContainer.ClearAndDestroyContents();
        if (def == null) def = cargoDef;
        if (def != null)
        {
            parent.SetColor(def.CargoCode.Color);
            // A chance of zero or less means the entry is always included; otherwise Rand.Chance
            // rolls, so an entry with chance 0.3 appears in about three of ten crates.
            foreach (var thingery in def.Things)
                if (thingery.chance <= 0f || Rand.Chance(thingery.chance))
                {
                    var stuff = thingery.stuff;
                    // A stuff-made def with no stuff given gets cloth if it is apparel and
                    // aluminium otherwise.
                    if (thingery.thing.MadeFromStuff && stuff == null)
                    {
                        if (thingery.thing.IsApparel)
                            stuff = ThingDefOf.Cloth;
                        else
                            stuff = DubDef.Aluminium;
                    }

                    var thing = ThingMaker.MakeThing(thingery.thing, stuff);
                    thing.stackCount = thingery.count;
                    // Buildings are minified before they are placed in the container.
                    if (thing is Building) thing = thing.MakeMinified();

                    GetDirectlyHeldThings().TryAdd(thing, false);
                    Notify_ThingAdded(thing);
                }
        }
    }

    public static void ToggleDesignation(Thing storedThing, bool marked)
    {
        var designation = storedThing.MapHeld.designationManager.DesignationOn(storedThing, DubDef.RemoveFromStorage);
        // Marking adds the designation only when none exists, so repeated calls never stack it.
        // Unmarking deletes any existing designation. Marking when one already exists does
        // nothing.
        if (marked && designation == null)
            storedThing.MapHeld.designationManager.AddDesignation(
                new Designation(storedThing, DubDef.RemoveFromStorage));
        else if (!marked) designation?.Delete();
    }
}
