/*
 * Builds ships for the world's fleet. CreateNewShip gives each ship the next number, an unused
 * name and a standard cargo manifest. It adds three generated crew to crewed ships that are not
 * the start ship, then registers the ship. The helpers check landing cells, find a landing zone,
 * and unpack a manifest into a lander in stacks no larger than each item's limit.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public static class MarsShipUtil
    {
        public static IEnumerable<string> ShipNames => new[] { "Ares", "Odyssey", "Endeavour", "Pathfinder", "Horizon", "Perseverance" };

        public static ShipData CreateNewShip(ThingDef shipDef, bool startShip, shipConfig config)
        {
            var fleet = Find.World.GetComponent<WorldComp_Fleet>();
            // The counter's current value becomes the ship's ID before it is incremented, so IDs
            // stay distinct.
            var ship = new ShipData { shipDef = shipDef, startShip = startShip, ShipConfig = config, shipID = fleet.shipInt++ };
            // Names used by any fleet ship are excluded. Once all are taken, the name falls back
            // to the prefix plus the fleet's ship count, so a seventh ship is called ILAV 6.
            var names = ShipNames.Where(n => !fleet.Ships.Any(x => x.shipName == n)).ToList();
            ship.shipName = names.Any() ? names.RandomElement() : "ILAV " + fleet.Ships.Count;
            // ToList runs the iterator once, fixing the manifest as a list.
            ship.cargoManifest = GenerateCargoManifest().ToList();
            if (config == shipConfig.Crew && !startShip)
            {
                GenerateCrew(ship);
            }
            // The ship joins the fleet only after its name, cargo and crew are set.
            fleet.Ships.Add(ship);
            return ship;
        }

        public static IEnumerable<IntVec3> calcCells(IntVec3 center)
        {
            // The footprint is DubDef.ShipA's size, centred on center and facing north.
            return GenAdj.OccupiedRect(center, Rot4.North, DubDef.ShipA.size).Cells;
        }

        public static bool ShipCollision(IntVec3 c, Map map)
        {
            // The bounds test comes first, so the later checks never see a cell outside the map.
            return !c.InBounds(map) || !c.Standable(map) || c.GetFirstBuilding(map) != null || c.GetFirstHaulable(map) != null || map.roofGrid.Roofed(c);
        }

        public static IntVec3 FindLandingZone(ThingDef shipDef, Map map, bool startShip)
        {
            // Only ships other than the start ship need a spot the colony can reach;
            // IntVec3.Invalid means no spot was found.
            return DubUtils.TryFindSpawnRect(shipDef.size, map, out var cell, colonyReachable: !startShip) ? cell : IntVec3.Invalid;
        }

        public static void GenerateCrew(ShipData ship)
        {
            ship.crewManifest = new List<Pawn>();
            // One pawn is made for each kind, in commander, colonist and civilian order.
            foreach (var kind in new[] { DubDef.Commander, DubDef.Colonist, DubDef.Civilian })
            {
                var pawn = PawnGenerator.GeneratePawn(kind.StandardAstronaut(Rand.Range(25, 55), 0f));
                // Passing them to the world pawns registers them with the world while they are not
                // on a map.
                Find.WorldPawns.PassToWorld(pawn);
                ship.crewManifest.Add(pawn);
            }
        }

        public static IEnumerable<ThingManifest> GenerateCargoManifest()
        {
            // Each call yields three entries: rations, EVA and medical.
            yield return CargoDef.Rations.toManifest();
            yield return CargoDef.EVA.toManifest();
            yield return CargoDef.Medical.toManifest();
        }

        public static void GenerateCargoFromManifest(Fleet_ShipLander lander, List<ThingManifest> manifest)
        {
            foreach (var item in manifest)
            {
                // Each entry becomes full stacks plus a remainder, so 175 of an item with a limit
                // of 75 gives 75, 75 and 25.
                for (var left = item.count; left > 0;)
                {
                    var thing = ThingMaker.MakeThing(item.thing, item.stuff);
                    thing.stackCount = Mathf.Min(left, item.thing.stackLimit);
                    left -= thing.stackCount;
                    lander.innerContainer.TryAdd(thing);
                }
            }
        }

        /// <summary>
        /// An extension that adds one thing made from the def to a transporter's contents.
        /// </summary>
        public static void GenSupplySet(this CompTransporter comp, CargoContentsDef def)
        {
            comp.innerContainer.TryAdd(ThingMaker.MakeThing(def));
        }
    }
}
