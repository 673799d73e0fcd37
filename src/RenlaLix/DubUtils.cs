/*
 * Shortcuts from a Map to its map components: PipeNet and Command_Wikilink forward to
 * ElveRia.DubUtils, and Hygiene fetches MapComponent_Hygiene directly.
 */
using Verse;

namespace RenlaLix
{
    public static class DubUtils
    {
        public static HygienePipeMapComp PipeNet(this Map map) => ElveRia.DubUtils.PipeNet(map);

        public static Command_Action Command_Wikilink() => ElveRia.DubUtils.Command_Wikilink();

        public static MapComponent_Hygiene Hygiene(Map map)
        {
            return map.GetComponent<MapComponent_Hygiene>();
        }
    }
}
