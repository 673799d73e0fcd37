/*
 * Harmony patches that let ship buildings use their own transmitter search when they connect to
 * power. For a Fleet_ShipBuilding, the prefixes on TryConnectToAnyPowerNet and TryManualReconnect
 * set the shared PullASwapper flag. The postfix on BestTransmitterForConnector then replaces the
 * game's result with the nearest eligible transmitter in a 13×13 area. The flag is cleared by that
 * search and again by the callers' postfixes. A separate patch makes any def with a comp derived
 * from CompPowerBattery report that it connects to power.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using RenlaLix;
using Verse;
using RimWorld;
using Verse.AI;
using UnityEngine;
using HarmonyLib;

namespace ValtaVex
{
    public static class PowerPatches
    {
        [HarmonyPatch(typeof(PowerConnectionMaker))]
        [HarmonyPatch("TryConnectToAnyPowerNet")]
        public static class TryConnectToAnyPowerNet
        {

            /// <summary>
            /// Ship buildings connect through the custom transmitter search.
            /// </summary>
            public static void Prefix(CompPower pc)
            {
                // This is an assignment rather than a set-only-if-true, so a non-ship component
                // always leaves the flag false.
                PullASwapper = pc.parent is Fleet_ShipBuilding;

            }
            public static void Postfix()
            {
                // Clearing the flag after the call keeps later connections by other buildings on
                // the game's own result.
                PowerPatches.PullASwapper = false;
            }
        }

        [HarmonyPatch(typeof(CompPower))]
        [HarmonyPatch("TryManualReconnect")]
        public static class TryManualReconnect
        {
            public static void Prefix(CompPower __instance)
            {
                PullASwapper = __instance.parent is Fleet_ShipBuilding;

            }
            public static void Postfix()
            {
                PowerPatches.PullASwapper = false;
            }
        }

        

        /// <summary>
        /// Gate for the custom transmitter search, set while a ship building connects.
        /// </summary>
        public static bool PullASwapper = false;


        [HarmonyPatch(typeof(PowerConnectionMaker))]
        [HarmonyPatch("BestTransmitterForConnector")]
        public static class BestTransmitterForConnector
        {
            /// <summary>
            /// Runs only while the flag is set. When it does run, it discards the game's result
            /// even if its own search finds nothing, which leaves __result null.
            /// </summary>
            public static void Postfix(ref IntVec3 connectorPos, ref Map map, ref List<PowerNet> disallowedNets, ref CompPower __result)
            {
                if (!PullASwapper) return;
                CellRect rect = CellRect.SingleCell(connectorPos);
                // ExpandedBy(6) gives 13×13 cells around the connector, which are then clipped to
                // the map. A connector at (2,0,2), for example, scans x and z from 0 to 8.
                rect = rect.ExpandedBy(6);
                CellRect rect2 = rect.ClipInsideMap(map);
                rect2.ClipInsideMap(map);
               
                // This sentinel exceeds any squared distance inside the rect, whose largest value
                // is 6²+6² = 72.
                float num = 999999f;
                CompPower compPower = null;
                for (int i = rect2.minZ; i <= rect2.maxZ; i++)
                {
                    for (int j = rect2.minX; j <= rect2.maxX; j++)
                    {
                        Building transmitter = new IntVec3(j, 0, i).GetTransmitter(map);
                        if (transmitter != null && !transmitter.Destroyed)
                        {
                            CompPower compPower2 = transmitter.PowerComp;
                            // A transmitter counts only if it transmits now, its def either has no
                            // building properties or allows wire connections, and its net is not
                            // in the disallowed list.
                            if (compPower2 != null && compPower2.TransmitsPowerNow && (transmitter.def.building == null || transmitter.def.building.allowWireConnection) && (disallowedNets == null || !disallowedNets.Contains(compPower2.transNet)))
                            {
                                float num2 = (float)(transmitter.Position - connectorPos).LengthHorizontalSquared;
                                // The strict less-than keeps the first transmitter found among
                                // equal distances. The scan goes row by row from minZ, and within
                                // each row from minX.
                                if (num2 < num)
                                {
                                    num = num2;
                                    compPower = compPower2;
                                }
                            }
                        }
                    }
                }

                __result = compPower;
                Log.Warning($"ran connector");
                // Clearing the flag here means any further BestTransmitterForConnector call in the
                // same connection attempt keeps the game's result.
                PowerPatches.PullASwapper = false;

            }
        }

        [HarmonyPatch(typeof(ThingDef))]
        [HarmonyPatch("ConnectToPower", MethodType.Getter)]
        internal static class Harmony_ConnectToPower
        {
            /// <summary>
            /// Forces ConnectToPower true if any comp class strictly derives from CompPowerBattery;
            /// IsSubclassOf excludes CompPowerBattery itself. With no matching comps, the getter's
            /// own result is kept.
            /// </summary>
            public static void Postfix(ThingDef __instance, ref bool __result)
            {
                for (int i = 0; i < __instance.comps.Count; i++)
                {

                    if (__instance.comps[i].compClass.IsSubclassOf(typeof(CompPowerBattery)))
                    {
                        __result = true;
                        return;
                    }

                }
            }
        }
    }

}
