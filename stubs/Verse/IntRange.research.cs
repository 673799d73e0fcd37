// Stand-in for the game host (Verse): only what this program calls.
namespace Verse
{
    public partial struct IntRange
    {
        public int min, max;
        public IntRange(int min, int max) { this.min = min; this.max = max; }
        public int RandomInRange => Rand.RangeInclusive(min, max);
    }
}
