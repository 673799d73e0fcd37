/*
 * A pipe component whose type comes from its properties, with an open or closed state that is
 * saved and a grid ID assigned from outside. Spawning, despawning and destruction each make the
 * map's MapComponent_PipeGrid rebuild the grid for this pipe's mode. Parents other than
 * RenlaLix.Building_Pipe are also added to and removed from the grid's pipeComps list.
 */
using System.Text;
using Verse;

namespace ValtaVex
{
    public class CompProperties_Pipe : CompProperties
    {
        public PipeType mode;
        public string col = "";

        public CompProperties_Pipe()
        {
            compClass = typeof(CompPipe);
        }
    }

    public class CompPipe : ThingComp
    {
        /// <summary>
        /// Starts at -1 and is not saved, so its value comes only from whatever assigns GridID.
        /// </summary>
        private int intGridID = -1;
        public bool closed = false;

        public PipeType mode
        {
            get
            {
                return Props.mode;
            }
        }

        public int GridID
        {
            get
            {
                return intGridID;
            }
            set
            {
                intGridID = value;
            }
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            // Only closed is saved; the grid ID is set again by the rebuild on spawn.
            Scribe_Values.Look(ref closed, "closed", false, true);

        }
        public CompProperties_Pipe Props
        {
            get
            {
                return (CompProperties_Pipe) props;
            }
        }

        public override string CompInspectStringExtra()
        {
            if (DebugSettings.godMode && parent.Spawned)
            {
                StringBuilder stringBuilder = new StringBuilder();
                // Shows the stored grid ID next to the ID the grid reports for this cell, so the
                // two can be compared in god mode.
                stringBuilder.Append(string.Format("{0}  gridID={1} :: {2}", mode, GridID, parent.MapHeld.GetComponent<MapComponent_PipeGrid>().IDAt(parent.Position, mode)));
                return stringBuilder.ToString();
            }
            return null;
        }

        public override void PostDestroy(DestroyMode m, Map previousMap)
        {
            base.PostDestroy(m, previousMap);
            // A null previous map means the thing was not spawned, so there is no grid to rebuild.
            if (previousMap == null)
            {
                return;
            }
            previousMap.GetComponent<MapComponent_PipeGrid>().rebuildPipeGrid(mode);
        }

        public override void PostDeSpawn(Map map)
        {
            if (!(parent is RenlaLix.Building_Pipe))
            {
                map.GetComponent<MapComponent_PipeGrid>().pipeComps.Remove(this);
            }
            base.PostDeSpawn(map);
            // The rebuild runs after removal, so the new grid no longer includes this pipe.
            map.GetComponent<MapComponent_PipeGrid>().rebuildPipeGrid(mode);
        }

        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            if (!(parent is RenlaLix.Building_Pipe))
            {
                parent.Map.GetComponent<MapComponent_PipeGrid>().pipeComps.Add(this);
            }
            // Registration comes first so the rebuild, which also receives this comp, sees it in
            // the list.
            parent.Map.GetComponent<MapComponent_PipeGrid>().rebuildPipeGrid(mode, this);
        }


        /// <summary>
        /// A closed pipe prints nothing; an open one prints the overlay graphic chosen by its
        /// mode's integer value.
        /// </summary>
        public virtual void PrintForGrid(SectionLayer layer)
        {
            if (closed == false)
            {
                GraphicsCache.pipeOverlayDick[(int)mode].Print(layer, parent, 0f);
            }

        }
    }
}
