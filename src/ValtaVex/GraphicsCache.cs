/*
 * Holds the shared textures, materials and graphics for pipes, suit effects and UI, built once at
 * startup. The readonly field initializers run first in declaration order. Then the static
 * constructor loads the pipe atlases, the storm and line materials and the helmet graphics. Last,
 * it fills pipeDick and pipeOverlayDick with the same integer keys, so that each key pairs one
 * PipeType's in-world graphic with its overlay graphic.
 */
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace ValtaVex;

[StaticConstructorOnStartup]
public static class GraphicsCache
{
    /// <summary>
    /// Flat single-colour textures, each created once here and kept for the life of the game.
    /// </summary>
    public static readonly Texture2D clear =
        SolidColorMaterials.NewSolidColorTexture(UnityEngine.Color.clear);

    public static readonly Texture2D grey =
        SolidColorMaterials.NewSolidColorTexture(UnityEngine.Color.grey);

    public static readonly Texture2D blue =
        SolidColorMaterials.NewSolidColorTexture(new ColorInt(38, 169, 224).ToColor);

    public static readonly Texture2D yellow =
        SolidColorMaterials.NewSolidColorTexture(new ColorInt(249, 236, 49).ToColor);

    public static readonly Texture2D red = SolidColorMaterials.NewSolidColorTexture(new ColorInt(190, 30, 45).ToColor);

    public static readonly Texture2D green =
        SolidColorMaterials.NewSolidColorTexture(new ColorInt(41, 180, 115).ToColor);

    public static readonly Texture2D black =
        SolidColorMaterials.NewSolidColorTexture(new ColorInt(15, 11, 12).ToColor);


    /// <summary>
    /// Glow materials come from MaterialPool, which returns the same cached material for a repeated
    /// path and shader, so these instances are shared with any other caller asking for the same
    /// pair.
    /// </summary>
    public static readonly Material LEDwhite = MaterialPool.MatFrom("FX/LEDwhite", ShaderDatabase.MoteGlow);
    public static readonly Material LEDred = MaterialPool.MatFrom("FX/LEDred", ShaderDatabase.MoteGlow);
    public static readonly Material LEDorange = MaterialPool.MatFrom("FX/LEDorange", ShaderDatabase.MoteGlow);
    public static readonly Material LEDgreen = MaterialPool.MatFrom("FX/LEDgreen", ShaderDatabase.MoteGlow);
    public static readonly Material LEDblue = MaterialPool.MatFrom("FX/LEDblue", ShaderDatabase.MoteGlow);
    public static readonly Material BigRedLed = MaterialPool.MatFrom("FX/BigRedLed", ShaderDatabase.MoteGlow);
    /// <summary>
    /// Set in the static constructor after loading through AssetFinder, not at declaration.
    /// </summary>
    public static Material dust_storm;
    public static Material EmissiveLine;

    public static readonly Texture2D evaon = ContentFinder<Texture2D>.Get("UI/EVAon");
    public static readonly Texture2D evaoff = ContentFinder<Texture2D>.Get("UI/EVAoff");

    public static readonly Graphic suitChargeEmpty = GraphicDatabase.Get<Graphic_Multi>(
        "Things/Building/SuitStation/SuitStation_Empty", ShaderDatabase.DefaultShader, new Vector2(2, 2),
        UnityEngine.Color.white);

    public static readonly Material ShadowMat = MaterialPool.MatFrom("Things/Skyfaller/SkyfallerShadowCircle",
        ShaderDatabase.Transparent);

    public static Graphic HighVoltage_Atlas;

    public static Graphic HighVoltageOverlay_Atlas;
    public static Graphic HeatPipe_Atlas;
    public static Graphic HeatPipeOverlay_Atlas;

    public static Graphic CoolingPipe_Atlas;
    public static Graphic CoolingPipeOverlay_Atlas;

    public static Graphic SewagePipe_Atlas;
    public static Graphic SewagePipeOverlay_Atlas;

    public static Graphic WaterPipe_Atlas;
    public static Graphic WaterPipeOverlay_Atlas;

    public static Graphic BlackGasPipe_Atlas;

    public static Graphic GasPipe_Atlas;
    public static Graphic GasPipeOverlay_Atlas;
    /// <summary>
    /// Maps a key to an in-world pipe graphic. The keys are 0 to 5 and 8, with no entries for 6 or
    /// 7, so an indexer lookup with those keys throws.
    /// </summary>
    public static Dictionary<int, Graphic_LinkedPipe> pipeDick;

    /// <summary>
    /// Typed as Graphic_Linked, but every entry added here is a Graphic_LinkedPipeOverlay, stored
    /// under the same keys as pipeDick.
    /// </summary>
    public static Dictionary<int, Graphic_Linked> pipeOverlayDick;

    static GraphicsCache()
    {
        HighVoltage_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/HighVoltage_Atlas",
            ShaderDatabase.Transparent);
        // Every overlay atlas loads the same PipeOverlay_Atlas texture with the MetaOverlay
        // shader, and only the colour differs. GraphicDatabase caches per path, shader, size and
        // colour, so each distinct colour yields a separate graphic.
        HighVoltageOverlay_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeOverlay_Atlas",
            ShaderDatabase.MetaOverlay, Vector2.one, UnityEngine.Color.yellow);
        HeatPipe_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/steamPipe_Atlas",
            ShaderDatabase.Transparent);
        HeatPipeOverlay_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeOverlay_Atlas",
            ShaderDatabase.MetaOverlay, Vector2.one, UnityEngine.Color.red);
        CoolingPipe_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/coolingPipe_Atlas",
            ShaderDatabase.Transparent);

        CoolingPipeOverlay_Atlas =
            GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeOverlay_Atlas", ShaderDatabase.MetaOverlay,
                Vector2.one, UnityEngine.Color.blue);

        SewagePipe_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeMedium_Atlas",
            ShaderDatabase.Transparent);
        // Sewage and water use the same base atlas and the same overlay colour, so GraphicDatabase
        // hands back the same overlay graphic for both.
        SewagePipeOverlay_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeOverlay_Atlas",
            ShaderDatabase.MetaOverlay, Vector2.one, new ColorInt(47, 225, 169, 190).ToColor);

        WaterPipe_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeMedium_Atlas",
            ShaderDatabase.Transparent);
        WaterPipeOverlay_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeOverlay_Atlas",
            ShaderDatabase.MetaOverlay, Vector2.one, new ColorInt(47, 225, 169, 190).ToColor);

        // Black gas and gas load the same thin atlas.
        BlackGasPipe_Atlas =
            GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeThin_Atlas", ShaderDatabase.Transparent);
        GasPipe_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeThin_Atlas",
            ShaderDatabase.Transparent);
        GasPipeOverlay_Atlas = GraphicDatabase.Get<Graphic_Single>("Things/Building/PipeOverlay_Atlas",
            ShaderDatabase.MetaOverlay, Vector2.one, new ColorInt(83, 62, 208, 190).ToColor);
        pipeDick = new Dictionary<int, Graphic_LinkedPipe>();
        pipeOverlayDick = new Dictionary<int, Graphic_Linked>();

        dust_storm = AssetFinder<Material>.Get("DuststormMat.mat");
        // Wrap mode Repeat makes texture coordinates outside 0..1 tile instead of clamping. This
        // changes the texture object itself, so every material using that texture is affected.
        dust_storm.mainTexture.wrapMode = TextureWrapMode.Repeat;
        // The render queue is fixed on this one material, so it applies wherever dust_storm is
        // drawn.
        dust_storm.renderQueue = 3001;

        // Built from a MaterialRequest of texture, shader and tint, and MaterialPool returns a
        // cached material for an equal request.
        EmissiveLine = MaterialPool.MatFrom(new MaterialRequest(
            AssetFinder<Texture2D>.Get("SpotParticle.png"),
            AssetFinder<Shader>.Get("EmissiveLine.shader"),
            new Color32(42, 92, 150, 255)));

        // These readonly fields are declared below the constructor, but readonly statics may still
        // be assigned here in the static constructor.
        helmet = GraphicDatabase.Get<Graphic_Multi>("Things/evaMask/EVA", ShaderDatabase.Cutout);
        HelmetLights = GraphicDatabase.Get<Graphic_Multi>("Things/evaMask/EVA_Lit", ShaderDatabase.MoteGlow);
        SuitLights = GraphicDatabase.Get<Graphic_Multi>("Things/evaSuit/EVALit", ShaderDatabase.MoteGlow);

        // The keys are 0 HighVoltage, 1 Cooling, 2 Steam, 3 Sewage, 4 Water, 5 Gas and 8 blackGas.
        // Dictionary.Add throws on a repeated key, so a new type needs an unused key added to both
        // dictionaries.
        pipeDick.Add(0, new Graphic_LinkedPipe(HighVoltage_Atlas, PipeType.HighVoltage));
        pipeOverlayDick.Add(0, new Graphic_LinkedPipeOverlay(HighVoltageOverlay_Atlas, PipeType.HighVoltage));

        pipeDick.Add(2, new Graphic_LinkedPipe(HeatPipe_Atlas, PipeType.Steam));
        pipeOverlayDick.Add(2, new Graphic_LinkedPipeOverlay(HeatPipeOverlay_Atlas, PipeType.Steam));

        pipeDick.Add(1, new Graphic_LinkedPipe(CoolingPipe_Atlas, PipeType.Cooling));
        pipeOverlayDick.Add(1, new Graphic_LinkedPipeOverlay(CoolingPipeOverlay_Atlas, PipeType.Cooling));

        pipeDick.Add(3, new Graphic_LinkedPipe(SewagePipe_Atlas, PipeType.Sewage));
        pipeOverlayDick.Add(3, new Graphic_LinkedPipeOverlay(SewagePipeOverlay_Atlas, PipeType.Sewage));

        pipeDick.Add(4, new Graphic_LinkedPipe(WaterPipe_Atlas, PipeType.Water));
        pipeOverlayDick.Add(4, new Graphic_LinkedPipeOverlay(WaterPipeOverlay_Atlas, PipeType.Water));

        pipeDick.Add(5, new Graphic_LinkedPipe(GasPipe_Atlas, PipeType.Gas));
        pipeOverlayDick.Add(5, new Graphic_LinkedPipeOverlay(GasPipeOverlay_Atlas, PipeType.Gas));

        pipeDick.Add(8, new Graphic_LinkedPipe(BlackGasPipe_Atlas, PipeType.blackGas));
        // blackGas reuses the gas overlay atlas, so both show in the same overlay colour.
        pipeOverlayDick.Add(8, new Graphic_LinkedPipeOverlay(GasPipeOverlay_Atlas, PipeType.blackGas));
    }

    public static readonly Graphic helmet;
    public static readonly Graphic HelmetLights;
    public static readonly Graphic SuitLights;
}
