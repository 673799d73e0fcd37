namespace ValtaVex
{
    /// <summary>
    /// Liquid names by index, the index used by CompLiquidTank.
    /// </summary>
    public static class liquid
    {
        public static string[] Molecule = { "H2O", "LOX", "LCH4" };

        public static string[] txt = { "Water", "Liquid oxygen", "Liquid methane" };
    }
}
