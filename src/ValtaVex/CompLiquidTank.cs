/*
 * A tank component that stores amounts of several liquids, each keyed by its index in
 * liquid.Molecule and paired with a capacity under the same key in a second dictionary. The two
 * dictionaries are filled from the properties' parallel lists when the tank spawns fresh, saved
 * with the game, and changed by push and siphon. A player-facing gizmo can reset the tank to one
 * chosen liquid, going through a warning dialog whenever any liquid is still present.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class CompLiquidTank : ThingComp
    {

        public CompProperties_LiquidTank Props
        {
            get
            {
                return (CompProperties_LiquidTank)this.props;
            }
        }
        /// <summary>
        /// Amount held per liquid index; every key here is expected to also exist in capacity.
        /// </summary>
        public Dictionary<int, float> compound = new Dictionary<int, float>();
        public Dictionary<int, float> capacity = new Dictionary<int, float>();
        /// <summary>
        /// Reads through the dictionary indexer, so an index the tank does not hold throws; callers
        /// check hasLiquid first.
        /// </summary>
        public float cap(int G)
        {
            return capacity[G];
        }
        /// <summary>
        /// Fill ratio from 0 to 1 when the amount is within capacity, e.g. 250 held of 1000 gives
        /// 0.25.
        /// </summary>
        public float percent(int G)
        {
            return compound[G] / cap(G);
        }
        public float Liquid(int G)
        {
            return compound[G];
        }

        public bool hasLiquid(int G)
        {
            return compound.ContainsKey(G);


        }
        /// <summary>
        /// The key check runs first and short-circuits, so an unknown index returns false instead
        /// of throwing.
        /// </summary>
        public bool needsLiquid(int G)
        {
            return compound.ContainsKey(G) && (float)compound[G] < (float)capacity[G];


        }

        /// <summary>
        /// Adds as much as fits and returns the rest: capacity 100, holding 80, pumped 30 gives
        /// spaceLeft 20, a new amount of 100 and a return of 10.
        /// </summary>
        public float push(int G, float pumped)
        {
            float spaceLeft = Mathf.Min(pumped, cap(G) - compound[G]);
            compound[G] = compound[G] + spaceLeft;
            return pumped - spaceLeft;
        }
        /// <summary>
        /// Removes up to the request and returns what was taken: request 50 from 30 held returns 30
        /// and leaves 0.
        /// </summary>
        public float siphon(int G, float request)
        {
            float gotten = Mathf.Min(request, compound[G]);
            compound[G] = compound[G] - gotten;
            return gotten;
        }
        public override void PostSpawnSetup(bool respawningAfterLoad)
        {

            base.PostSpawnSetup(respawningAfterLoad);
            // compounds, start and capacity in the properties are parallel lists read by the same
            // index i, so start and capacity need at least as many entries as compounds.
            for (int i = 0; i < this.Props.compounds.Count<string>(); i++)
            {
                // A name that is not in liquid.Molecule gives index -1, which then becomes the
                // key.
                int index = Array.IndexOf(liquid.Molecule, this.Props.compounds[i]);
                // A tank loaded from a save keeps only its saved liquids, and existing keys are
                // skipped so a respawned tank keeps its amounts. For a duplicate name only the first
                // entry counts.
                if (!respawningAfterLoad && !compound.ContainsKey(index))
                {
                    compound.Add(index, Props.start[i]);
                    capacity.Add(index, Props.capacity[i]);
                }

            }
        }

        public override void PostDraw()
        {
            base.PostDraw();

        }
        public override void PostExposeData()
        {
            base.PostExposeData();
            // Both dictionaries are saved and restored under their own keys, which is why spawn
            // setup leaves a loaded tank alone.
            Scribe_Collections.Look(ref compound, "liquidCompounds", LookMode.Value, LookMode.Value);
            Scribe_Collections.Look(ref capacity, "liquidCapacity", LookMode.Value, LookMode.Value);
        }
        public FloatMenuOption fuckface(int fuck)
        {

            // The menu label is the molecule name at the given index.
            return new FloatMenuOption(liquid.Molecule[fuck], () =>
            {

                // Any nonzero amount sends the choice through the warning dialog, which receives
                // the index and this tank.
                if (compound.Any(x => x.Value > 0))
                {
                    Find.WindowStack.Add(new Dialog_SetLiquidWarning(fuck, this));
                }

                else
                {
                    // An empty tank is reset to hold only the chosen liquid, at zero with the
                    // default capacity.
                    capacity.Clear();
                    capacity.Add(fuck, Props.defaultCapacity);
                    compound.Clear();
                    compound.Add(fuck, 0);
                }
            });
        }

        public override IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            // The gizmo exists only for tanks whose properties mark them assignable.
            if (Props.assignable)
            {

                Command_Action foul = new Command_Action();


                foul.defaultLabel = "Set liquid";
                foul.defaultDesc = "Set the liquid to store in this tank";
                foul.hotKey = KeyBindingDefOf.Misc1;
                foul.icon = ContentFinder<Texture2D>.Get("UI/gas");

                foul.action = delegate
                {

                    List<FloatMenuOption> options = new List<FloatMenuOption>();
                    // One option for every entry of liquid.Molecule.
                    for (int i = 0; i < liquid.Molecule.Length; i++)
                    {
                        options.Add(fuckface(i));
                    }
                    Find.WindowStack.Add(new FloatMenu(options));
                };
                yield return foul;
            }
        }
        public override string CompInspectStringExtra()
        {
            StringBuilder s = new StringBuilder();

            foreach (var item in compound)
            {
                // Entries are appended back to back with no separator between them, each as name
                // and percentage with two decimals, e.g. 0.25 shows as 25.00%.
                s.Append(liquid.txt[item.Key] + ": " + (item.Value / capacity[item.Key]).ToStringPercent("0.00"));
            }


            return s.ToString();
        }
    }
}
