/*
 * Draws a ship thing with its own graphic, a floor shadow for flyers and a blinking red light.
 * Tick must run every game tick for flasher to flip once per 30 ticks, so the light is on for 30
 * and off for 30.
 */
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class ShipGraphics
    {
        public Thing ship;
        public bool flasher;

        public ShipGraphics(Thing ship)
        {
            this.ship = ship;
        }

        public void Tick()
        {
            if (ship.IsHashIntervalTick(30))
            {
                flasher = !flasher;
            }
        }

        public void Draw()
        {
            ship.Graphic.Draw(ship.DrawPos, ship.Rotation, ship);
            if (ship is Fleet_ShipFlyer flyer)
            {
                var matrix = default(Matrix4x4);
                // The shadow shrinks with height: size.x 3 at altitude 100 gives 3 / 2 = 1.5.
                matrix.SetTRS(flyer.Position.ToVector3ShiftedWithAltitude(AltitudeLayer.Floor), Quaternion.identity, Vector3.one * ship.def.size.x / (1f + flyer.currentAltitude * 0.01f));
                Graphics.DrawMesh(MeshPool.plane10, matrix, GraphicsCache.ShadowMat, 0);
            }
            if (flasher)
            {
                Graphics.DrawMesh(MeshPool.plane10, ship.DrawPos + new Vector3(0f, 0.1f, 0f), Quaternion.identity, GraphicsCache.BigRedLed, 0);
            }
        }
    }
}
