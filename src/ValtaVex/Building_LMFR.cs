/*
 * Rimatomics reactor core variant with five slots and its own draw offsets for its label, warning
 * icons and LEDs.
 */
using Verse;
using UnityEngine;
using RimWorld;

namespace ValtaVex
{
    public class Building_LMFR : Rimatomics.reactorCore
    {
        /// <summary>
        /// These offsets position the ID label, the leak and overheat icons and the four LEDs
        /// relative to the building, with the core drawn at scale 0.34.
        /// </summary>
        public Building_LMFR()
        {
            this.IDlabel = new Vector3(-1f, 1f, 1.45f);
            this.drawScale = 0.34f;
            this.drawOffset = 0;
            this.RadLeakIco = new Vector3(-1.171875f, 1f, 0.8125f);
            this.OverheatIco = new Vector3(-0.84375f, 1f, 0.8125f);

            this.ledbig = new Vector3(-1.2f, 1f, -1.2f);
            this.led1 = new Vector3(1.1f, 1f, -1.2f);
            this.led2 = new Vector3(1.2f, 1f, -1.2f);
            this.led3 = new Vector3(1.3f, 1f, -1.2f);
        }

        public override int SlotCount => 5;
        /// <summary>
        /// The ThingDef is looked up by name on every access.
        /// </summary>
        public override ThingDef PoppedCoreDef
        {
            get
            {
                return ThingDef.Named("PoppedReactorCoreA");
            }
        }

        private Texture2D _construct;

        /// <summary>
        /// While unbuilt, the getter turns off DrawFX and uses a texture with "_construct" appended
        /// to the def's path when one exists, falling back to the base graphic; once built, it
        /// turns DrawFX back on.
        /// </summary>
        public override Graphic Graphic
        {
            get
            {
                if (!IsBuilt)
                {
                    this.DrawFX = false;
                    this._construct = ContentFinder<Texture2D>.Get(this.def.graphicData.texPath + "_construct", false);
                    if (this._construct == null)
                    {
                        return base.Graphic;
                    }
                    else
                    {
                        return GraphicDatabase.Get<Graphic_Single>(this.def.graphicData.texPath + "_construct", ShaderDatabase.DefaultShader, this.def.graphicData.drawSize, Color.white);
                    }
                }
                else
                {
                    this.DrawFX = true;
                    return base.Graphic;
                }
            }
        }
        public override bool IsBuilt => true;
    }
}
