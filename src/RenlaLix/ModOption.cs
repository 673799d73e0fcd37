/*
 * DefOf holder whose PelvaRias fields are filled by matching def names once defs have loaded.
 */
using ElveRia;
using RimWorld;

namespace RenlaLix
{
    [DefOf]
    public static class ModOption
    {
        public static PelvaRias WaterHeatingRate, SewageProcRate, SewageGridCapacity;

        static ModOption()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(ModOption));
        }
    }
}
