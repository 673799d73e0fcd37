using Verse;

namespace ElveRia
{
    /// <summary>
    /// One choice in a PelvaRias option list: the label shown and the value it carries.
    /// </summary>
    public class PelvaRia
    {
        public string label;

        public float value;
    }
}
