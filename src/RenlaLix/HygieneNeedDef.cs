/*
 * A NeedDef that carries a NeedExemptions object, empty by default and filled from the def's XML
 * like any other def field.
 */
using RimWorld;

namespace RenlaLix;

public class HygieneNeedDef : NeedDef
{
    public NeedExemptions Exemptions = new NeedExemptions();
}
