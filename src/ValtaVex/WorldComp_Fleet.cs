/*
 * World component that holds the fleet's ShipData list, the mission mode and a few counters, and
 * saves them with the world. The constructor stores itself in a static, so the static GetShip can
 * look ships up by id. Each world tick advances every ship in list order.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace ValtaVex
{
    public class WorldComp_Fleet : WorldComponent
    {
        public WorldComp_Fleet(World world) : base(world)
        {
            // The most recently constructed component becomes the one GetShip reads.
            _instance = this;
        }

        public List<ShipData> Ships = new List<ShipData>();

        public missionMode MissionMode = missionMode.Colony;

        public int shipInt = 1;

        public int timerSpeed = 1;

        public static WorldComp_Fleet _instance;

        public int period = 0;
        public int requisition = 0;

        /// <summary>
        /// Lazy sequence, re-evaluated on each enumeration. It yields colonist-owned
        /// Fleet_ShipBuilding buildings from every map, one map at a time.
        /// </summary>
        public IEnumerable<Fleet_ShipBuilding> AllShips_OnMap
        {
            get
            {
                foreach (Map Map in Find.Maps)
                {
                    foreach (Fleet_ShipBuilding thing in Map.listerBuildings.AllBuildingsColonistOfClass<Fleet_ShipBuilding>())
                    {
                        yield return thing;
                    }
                }
                yield break;
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Deep mode saves each ShipData's own fields inside the list.
            Scribe_Collections.Look(ref Ships, "Ships", LookMode.Deep);
            Scribe_Values.Look(ref timerSpeed, "timerSpeed", 1);
            // The load default of 100 applies only when a save lacks this key. A new world starts
            // at the field initializer, 0.
            Scribe_Values.Look(ref requisition, "requisition", 100);
            // Likewise, shipInt starts at 1 in a new world but loads as 0 when the key is absent.
            Scribe_Values.Look(ref shipInt, "shipInt", 0);
            Scribe_Values.Look(ref period, "period", 0);
        }

        public static ShipData GetShip(int id)
        {
            // If ids repeat, the first match wins. A missing id logs an error and returns null, so
            // callers must handle null.
            ShipData ship = _instance.Ships.FirstOrDefault(x => x.shipID == id);
            if (ship == null)
            {
                Log.Error("Missing ship data for ship id " + id);
            }
            return ship;
        }


        public override void WorldComponentTick()
        {
            base.WorldComponentTick();
            foreach (ShipData ship in Ships)
            {
                ship.TickVehickle();
            }
        }
    }

}
