// Stand-in for the game host (Verse): only what this program calls.
namespace Verse
{
    public partial class TerrainDef
    {
        public bool IsWater;
    }
}
