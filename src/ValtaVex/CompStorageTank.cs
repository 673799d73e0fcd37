/*
 * A gas storage tank that keeps amounts and capacities per gas index, keyed by position in
 * gas.Molecule, in two matching dictionaries. The dictionaries are filled from parallel property
 * lists when the thing is first made and restored from saves afterwards. On spawn the tank finds
 * its gas-mode pipe component and adds itself to the map's MapComponent_Air StorageTanks list, and
 * it removes itself on despawn. Gizmos let the player pick a single gas, and in god mode fill
 * every gas to capacity.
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
    public class CompProperties_StorageTank : CompProperties
    {
        /// <summary>
        /// When true the tank shows the gizmo for choosing its gas.
        /// </summary>
        public bool assignable = false;

        /// <summary>
        /// Capacity given to a gas chosen through the menu.
        /// </summary>
        public float defaultCapacity = 100000f;

        /// <summary>
        /// Parallel lists: entry i of start and capacity belong to the gas named at entry i of
        /// compounds.
        /// </summary>
        public List<string> compounds = new List<string>();
        public List<float> start = new List<float>();
        public List<float> capacity = new List<float>();

        public CompProperties_StorageTank()
        {
            compClass = typeof(CompStorageTank);
        }
    }

    public class CompStorageTank : ThingComp
    {


        /// <summary>
        /// The parent's first pipe component in gas mode, or null if it has none.
        /// </summary>
        public CompPipe pipeComp;

        /// <summary>
        /// Free room for a gas: zero when the tank does not hold it, and never below zero, e.g.
        /// capacity 100 with 120 held gives 0.
        /// </summary>
        public float space(int G)

        {
            if (!hasGas(G))
            {
                return 0;
            }

            return Mathf.Max(0, cap(G) - (Gas(G)));


        }

        public CompProperties_StorageTank Props
        {
            get
            {
                return (CompProperties_StorageTank)this.props;
            }

        }





        public Dictionary<int, float> compound = new Dictionary<int, float>();
        public Dictionary<int, float> capacity = new Dictionary<int, float>();
        public float cap(int G)
        {
            return capacity[G];
        }
        public float percent(int G)
        {
            return compound[G] / cap(G);
        }
        public float Gas(int G)
        {
            return (float)compound[G];
        }

        /// <summary>
        /// Other members index the dictionaries directly and throw on an unknown key, so this check
        /// comes first.
        /// </summary>
        public bool hasGas(int G)
        {
            return compound.ContainsKey(G);
        }
        public bool needsGas(int G)
        {
            return compound.ContainsKey(G) && (float)compound[G] < (float)capacity[G];


        }

        /// <summary>
        /// Returns what did not fit: capacity 100, holding 90, pumped 25 stores 10 and returns 15.
        /// </summary>
        public float push(int G, float pumped)
        {
            float spaceLeft = Mathf.Min(pumped, cap(G) - compound[G]);
            compound[G] = compound[G] + spaceLeft;
            return pumped - spaceLeft;
        }
        /// <summary>
        /// Takes no more than is held: request 40 from 15 returns 15 and empties the gas.
        /// </summary>
        public float siphon(int G, float request)
        {
            float gotten = Mathf.Min(request, compound[G]);
            compound[G] = compound[G] - gotten;
            return gotten;
        }

        /// <summary>
        /// PostPostMake runs when the thing is created and not when it is loaded, so saved amounts
        /// are kept.
        /// </summary>
        public override void PostPostMake()
        {
            base.PostPostMake();
            for (int i = 0; i < this.Props.compounds.Count<string>(); i++)
            {
                // A name that is not in gas.Molecule gives index -1, which then becomes the key.
                int index = Array.IndexOf(gas.Molecule, this.Props.compounds[i]);
                // When a name repeats, only its first entry is used, which also keeps Add from
                // throwing.
                if (!compound.ContainsKey(index))
                {
                    compound.Add(index, Props.start[i]);
                    capacity.Add(index, Props.capacity[i]);
                }
            }
        }

        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            pipeComp = this.parent.GetComps<CompPipe>().FirstOrDefault(x => x.mode == PipeType.Gas);

            // Get the MapComponent and register the comp with it.
            this.parent.Map.GetComponent<MapComponent_Air>().StorageTanks.Add(this);
        }

        public override void PostDeSpawn(Map map)
        {
            //Get the MapComponnet and remove this comp from the list
            map.GetComponent<MapComponent_Air>().StorageTanks.Remove(this);
            base.PostDeSpawn(map);
        }

        public override void PostDraw()
        {
            base.PostDraw();
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            // The save keys differ from the liquid tank's, so the two components do not read each
            // other's data.
            Scribe_Collections.Look(ref compound, "gasCompounds", LookMode.Value, LookMode.Value);
            Scribe_Collections.Look(ref capacity, "gasCapacity", LookMode.Value, LookMode.Value);
        }
        public FloatMenuOption fuckface(int fuck)
        {

            return new FloatMenuOption(gas.Molecule[fuck], () =>
            {
                // If any gas amount is above zero, the choice goes through the warning dialog
                // instead of resetting.
                if (compound.Any(x => x.Value > 0))
                {
                    Find.WindowStack.Add(new Dialog_SetGasWarning(fuck, this));
                }

                else
                {
                    // Resetting leaves exactly one gas, empty, at the default capacity.
                    capacity.Clear();
                    capacity.Add(fuck, Props.defaultCapacity);
                    compound.Clear();
                    compound.Add(fuck, 0);
                }
            });
        }

        public override IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            if (Props.assignable)
            {

                Command_Action foul = new Command_Action();


                foul.defaultLabel = "Set Gas";
                foul.defaultDesc = "Set the gas to store in this tank";
                foul.icon = ContentFinder<Texture2D>.Get("UI/gas");

                foul.action = delegate
                {

                    List<FloatMenuOption> options = new List<FloatMenuOption>();
                    for (int i = 0; i < gas.Molecule.Length; i++)
                    {
                        options.Add(fuckface(i));
                    }
                    Find.WindowStack.Add(new FloatMenu(options));
                };
                yield return foul;
            }
            // Debug-only gizmo shown in god mode.
            if (DebugSettings.godMode)
            {

                Command_Action fill = new Command_Action();


                fill.defaultLabel = "Max gas";
                fill.defaultDesc = "";
                fill.icon = ContentFinder<Texture2D>.Get("UI/gas");

                fill.action = delegate
                {
                    // The keys are copied to a list first, because assigning into the dictionary
                    // while enumerating its Keys would throw.
                    foreach (int i in compound.Keys.ToList())
                    {
                        compound[i] = this.capacity[i];
                    }
                };
                yield return fill;
            }
        }
        public override string CompInspectStringExtra()
        {
            StringBuilder s = new StringBuilder();
            // An empty dictionary means no gas is set, so a prompt is shown instead.
            if (compound.Count > 0)
            {
                foreach (var item in compound)
                {
                    // One line per gas with a one-decimal percentage, e.g. 0.5 shows as 50.0%.
                    s.AppendLine(gas.txt[item.Key] + ": " + (item.Value / capacity[item.Key]).ToStringPercent("0.0"));
                }

            }
            else
            {
                s.Append("Set a gas to store");
            }

            // Removes the trailing newline left by the last AppendLine.
            return s.ToString().TrimEndNewlines();
        }



    }
}
