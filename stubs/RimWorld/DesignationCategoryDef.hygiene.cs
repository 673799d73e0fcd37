// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;

namespace RimWorld
{
    public partial class DesignationCategoryDef
    {
        public List<Type> specialDesignatorClasses = new List<Type>();
        public override void ResolveReferences() { base.ResolveReferences(); foreach (Type t in specialDesignatorClasses) resolvedDesignators.Add((Verse.Designator)Activator.CreateInstance(t)); }
    }
}
