/*
 * Redirects old saved class names to current types when a save is loaded. It is registered in the
 * conversion chain by the mod constructor. It claims every game version and changes no def names
 * and no post-load data. Only the two listed RenlaLix building classes are remapped.
 */
using RimWorld;
using System;
using System.Xml;
using RenlaLix;
using Verse;

namespace ElveRia
{
    public class BackCompat : BackCompatibilityConverter
    {
        public override bool AppliesToVersion(int majorVer, int minorVer)
        {
            return true;
        }

        public override string BackCompatibleDefName(Type defType, string defName, bool forDefInjections = false, XmlNode node = null)
        {
            return null;
        }

        public override void PostExposeData(System.Object obj)
        {
        }

        /// <summary>
        /// Returning null leaves the class name unconverted. The radiator class falls back to a
        /// plain Building, while the pipe maps to this assembly's Building_Pipe.
        /// </summary>
        public override Type GetBackCompatibleType(Type baseType, string providedClassName, XmlNode node)
        {
            if (providedClassName == "RenlaLix.Building_Radiator")
            {
                return typeof(Building);
            }
            if(providedClassName == "RenlaLix.Building_Pipe")
            {
                return typeof(Building_Pipe);
            }
            return null;
        }
    }
}
