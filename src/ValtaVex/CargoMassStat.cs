/*
 * Adds the mass of everything a StorageBox holds to that box's Mass stat, and lists the held items
 * with their stack masses in the stat's explanation. For any other thing the value is left
 * unchanged and no explanation text is added.
 */
using RimWorld;
using System.Text;
using Verse;

namespace ValtaVex
{
    public class CargoMassStat : StatPart
    {
        public override string ExplanationPart(StatRequest req)
        {
            if(req.HasThing && req.Thing is StorageBox box)
            {
                var stringy = new StringBuilder();
                stringy.AppendLine("Contents:");
                // Each line shows one held stack's total mass: its per-unit Mass stat times its
                // stack count.
                foreach(var item in box.cargo.GetDirectlyHeldThings())
                {
                    var mass = item.GetStatValue(StatDefOf.Mass);
                    stringy.AppendLine(item.LabelCap + " " + (mass * item.stackCount).ToStringMass());
                }
                return stringy.ToString();
            }
            return null;
        }

        public override void TransformValue(StatRequest req, ref float val)
        {
            if (req.HasThing && req.Thing is StorageBox box)
            {
                // Only directly held things are summed. For example, 10 items of 0.5 each plus one
                // item of 2 add 7 to the base value.
                var total = 0f;
                foreach (var item in box.cargo.GetDirectlyHeldThings())
                {
                    var mass = item.GetStatValue(StatDefOf.Mass);
                    total += mass * item.stackCount;
                }
                val += total;
            }
        }
    }

}
