/*
 * Holds cargo definitions. CargoContentsDef is a ThingDef with a cargo code and a list of Thingery
 * entries, and each entry names a thing and stuff with count bounds and a chance. ThingManifest is
 * the savable form of an entry, and CargoDef binds named cargo contents defs to static fields.
 */
using RimWorld;
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class ThingManifest : Thingery, IExposable
    {
        /// <summary>
        /// Saves only thing, stuff and count, so min, max and chance return to their defaults on
        /// load.
        /// </summary>
        public void ExposeData()
        {
            Scribe_Defs.Look(ref thing, "thing");
            Scribe_Defs.Look(ref stuff, "stuff");
            Scribe_Values.Look(ref count, "count");
        }
    }

    public class Thingery
    {
        public ThingDef thing;
        public ThingDef stuff;
        public int min = 0;
        public int count = 1;
        public int max = 1;
        public float chance = 1f;
    }

    public class CargoCodeDef : Def
    {
        public Color Color = Color.white;
    }

    public class CargoContentsDef : ThingDef
    {
        public CargoCodeDef CargoCode;
        public List<Thingery> Things;

        public int MaxPerShip = 0;

        public virtual AcceptanceReport Acceptance => true;

        public ThingManifest toManifest()
        {
            // Wraps this def with stuff unset and a count of 1.
            return new ThingManifest { thing = this };
        }
    }

    [DefOf]
    public class CargoDef
    {
        public static CargoContentsDef Clothes;
        public static CargoContentsDef EVA;
        public static CargoContentsDef Rations;
        public static CargoContentsDef Beds;
        public static CargoContentsDef Crate_Polymer;
        public static CargoContentsDef Crate_Steel;
        public static CargoContentsDef Crate_Aluminium;
        public static CargoContentsDef Tech;
        public static CargoContentsDef Tools;
        public static CargoContentsDef Consumables;
        public static CargoContentsDef CarePackage;
        public static CargoContentsDef Entertainment;
        public static CargoContentsDef Medical;
        public static CargoContentsDef Core;
        public static CargoContentsDef FuelModule;
        static CargoDef()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(CargoDef));
        }
    }
}
