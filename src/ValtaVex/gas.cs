namespace ValtaVex
{
    /// <summary>
    /// Gas names by index, the index used by MapComponent_Air.CG and CompStorageTank.
    /// </summary>
    public static class gas
    {
        public static string[] Molecule = { "O2", "CO2", "N2", "H2", "CO", "CH4", "Ar", "H2O" };

        public static string[] txt = { "Oxygen", "Carbon dioxide", "Nitrogen", "Hydrogen", "Carbon monoxide", "Methane", "Argon", "Humidity" };
    }
}
