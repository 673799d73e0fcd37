/*
 * Defines option lists as defs whose chosen index is stored in the mod settings by def name.
 * ModOption binds the PipeVisibility def by its def name once defs load.
 */
using RimWorld;
using System.Collections.Generic;
using Verse;

namespace ElveRia
{
    /// <summary>
    /// DefOf binding: PipeVisibility is filled from the PelvaRias def of that name once defs load.
    /// </summary>
    [DefOf]
    public class ModOption
    {
        public static PelvaRias PipeVisibility;
        static ModOption()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(ModOption));
		}
    }

    public class PelvaRias : Def
    {
        /// <summary>
        /// Reading selection has a side effect: the first read for a def creates the settings
        /// dictionary if needed and stores defaultSetting under the def name, so later reads come
        /// from settings.
        /// </summary>
        public int selection
        {
            get
            {
                if (ElveRiaMod.Settings.ModOptionDefValues == null)
                    ElveRiaMod.Settings.ModOptionDefValues = new Dictionary<string, int>();

                if (ElveRiaMod.Settings.ModOptionDefValues.TryGetValue(this.defName, out int selection))
                    return selection;
                
                ElveRiaMod.Settings.ModOptionDefValues.Add(defName, defaultSetting);

                return ElveRiaMod.Settings.ModOptionDefValues[defName];
            }
        }

        public bool Exper;

        public int defaultSetting;

        public string AddonPack = string.Empty;

        public bool AutoList = true;

        public List<PelvaRia> options;

        /// <summary>
        /// The selection must be a valid index into options, otherwise this indexing fails.
        /// </summary>
        public PelvaRia Setting
        {
            get
            {
                return this.options[this.selection];
            }
        }

        public string tip;

        /// <summary>
        /// Cached copy of the chosen option's value; it only changes when ResolveSetting runs, not
        /// when the selection changes.
        /// </summary>
        public float Val;

        public void ResolveSetting()
        {
            Val = Setting.value;
        }

        /// <summary>
        /// Resolving here fills Val at def load time, after the settings have been loaded in the
        /// mod constructor.
        /// </summary>
        public override void ResolveReferences()
        {
            base.ResolveReferences();
            this.ResolveSetting();
        }
    }
}
