/*
 * A reactor core building holding draw positions, scale and an effects flag. Subclasses can
 * override slot count, popped core def and built state, which default to 4, null and true.
 */
using UnityEngine;
using Verse;

namespace Rimatomics
{
    public class reactorCore : Building
    {
        public Vector3 IDlabel, RadLeakIco, OverheatIco, ledbig, led1, led2, led3;
        public float drawScale = 1f;
        public float drawOffset;
        public bool DrawFX;

        public virtual int SlotCount => 4;

        public virtual ThingDef PoppedCoreDef => null;

        public virtual bool IsBuilt => true;
    }
}
