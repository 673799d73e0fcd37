/*
 * A dust devil that grows each tick up to MaxScale and drifts in a straight line. It clears dust
 * around its cell as it moves, and destroys itself on leaving the map. SetPath starts it from its
 * current Position, so it is called once that position is set.
 */
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class DustDevil : ThingWithComps
    {
        public float MaxScale = 3f;
        public float scale = 1f;
        public Vector3 realPosition;
        public Vector3 velocity;

        /// <summary>
        /// Drawn at the float position, so it moves smoothly between cells.
        /// </summary>
        public override Vector3 DrawPos => realPosition;

        public void SetPath(Map map, Rot4 direction)
        {
            realPosition = Position.ToVector3Shifted();
            // At 0.05 per tick it crosses one cell every 20 ticks.
            velocity = direction.FacingCell.ToVector3() * 0.05f;
        }

        public override void Tick()
        {
            base.Tick();
            // Starting from 1, it reaches the default MaxScale of 3 after 200 ticks.
            scale = Mathf.Min(MaxScale, scale + 0.01f);
            realPosition += velocity;
            var cell = realPosition.ToIntVec3();
            // Leaving bounds destroys it before Position could be set outside the map.
            if (!cell.InBounds(Map))
            {
                Destroy();
                return;
            }
            Position = cell;
            // The dust grid loses dust around the current cell, using the current scale.
            DubUtils.DustComp(Map).DustGrid.RemoveRadial(cell, Map, scale, 2f, MapMeshFlag.Snow);
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref MaxScale, "MaxScale", 3f);
            Scribe_Values.Look(ref scale, "scale", 1f);
            Scribe_Values.Look(ref realPosition, "realPosition");
            Scribe_Values.Look(ref velocity, "velocity");
        }
    }
}
