/*
 * Holds textures, graphics and materials in static readonly fields, each loaded once, so drawing
 * and UI code reuse the same instances instead of looking them up each time.
 * StaticConstructorOnStartup makes the game run these initializers during startup on the main
 * thread, after content has loaded, which the ContentFinder, GraphicDatabase and MaterialPool
 * calls rely on.
 */
using UnityEngine;
using Verse;

namespace RenlaLix
{
    [StaticConstructorOnStartup]
    public static class GraphicsCache
    {
        public static readonly Texture2D Support = ContentFinder<Texture2D>.Get("UI/Support");

        public static readonly Texture2D disco = ContentFinder<Texture2D>.Get("UI/Discord");

        public static readonly Graphic AirconBG = GraphicDatabase.Get<Graphic_Single>("Things/Building/Aircon_BG");

        public static readonly Graphic Aircon_fan = GraphicDatabase.Get<Graphic_Single>("Things/Building/Aircon_fan");

        public static readonly Graphic CeilingFanBlades_Shadow = GraphicDatabase.Get<Graphic_Single>("Things/Building/CeilingFanBlades_Shadow", ShaderDatabase.Transparent);

        public static readonly Material Airflow = MaterialPool.MatFrom("UI/Airflow", ShaderDatabase.MetaOverlay);

        /// <summary>
        /// Four pipe overlays in a fixed order: sewage, air, heating, water. Readers pick one by
        /// position, so reordering the entries changes which overlay each reader gets.
        /// </summary>
        public static readonly Graphic[] pipeOverlayDick =
        {
            GraphicDatabase.Get<Graphic_Single>("Things/Building/Pipes/SewageOverlay", ShaderDatabase.MetaOverlay),
            GraphicDatabase.Get<Graphic_Single>("Things/Building/Pipes/AirOverlay", ShaderDatabase.MetaOverlay),
            GraphicDatabase.Get<Graphic_Single>("Things/Building/Pipes/HeatingOverlay", ShaderDatabase.MetaOverlay),
            GraphicDatabase.Get<Graphic_Single>("Things/Building/Pipes/WaterOverlay", ShaderDatabase.MetaOverlay)
        };

        public static readonly Material PipeFloorConnect = MaterialPool.MatFrom("Things/Building/Pipes/PipeFloorConnect", ShaderDatabase.MetaOverlay);

        /// <summary>
        /// Kept as a raw Texture2D rather than a Graphic or Material, for code that needs the
        /// texture itself.
        /// </summary>
        public static readonly Texture2D tilledSoilDryTex = ContentFinder<Texture2D>.Get("Terrain/TilledSoilDry");

        public static readonly Material plumbingBreakdownMat = MaterialPool.MatFrom("UI/Overlays/PlumbingBreakdown", ShaderDatabase.MetaOverlay);

        public static readonly Material sewageProcFilth = MaterialPool.MatFrom("Things/Building/SewageTreatmentFilth", ShaderDatabase.Transparent);

        public static readonly Graphic sewageProcPlatform = GraphicDatabase.Get<Graphic_Single>("Things/Building/SewageTreatmentPlatform");
    }
}
