// Stand-in for the game host (Verse): only what this program calls.
namespace Verse
{
    public partial struct FloatRange
    {
        public float min, max;
        public FloatRange(float min, float max) { this.min = min; this.max = max; }
        public float RandomInRange => Rand.Range(min, max);
    }
}
