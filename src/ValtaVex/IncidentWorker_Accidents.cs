/*
 * Incident that hurts one random awake pawn on the map who is not in bed. It applies one or two
 * hits of a randomly chosen damage type, each for 1–5 damage, then sends a negative-event letter
 * at the pawn.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace ValtaVex;

public class IncidentWorker_Accidents : IncidentWorker
{
    public IntRange DamageCount = new IntRange(1, 2);

    public IntRange TrapDamageFactor = new IntRange(1, 5);

    public IntRange typer = new IntRange(0, 5);

    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;
        // Includes every pawn on the map that passes the filter, not only colonists.
        var pawn = map.mapPawns.AllPawns.Where(p => !p.InBed() && p.Awake()).RandomElement();
        if (pawn is null)
        {
            return false;
        }

        _ = Rand.Value;
        var num = DamageCount.RandomInRange;

        for (var i = 0; i < num; i++)
        {
            // typer spans 0–5 inclusive. Values 1, 2 and 3 give Blunt, Crush and Scratch, and 0, 4
            // and 5 fall to the default Cut, so the initial Bomb is always overwritten.
            var num2 = typer.RandomInRange;
            var damageDef = DamageDefOf.Bomb;
            switch (num2)
            {
                case 1:
                    damageDef = DamageDefOf.Blunt;
                    break;
                case 2:
                    damageDef = DamageDefOf.Crush;
                    break;
                case 3:
                    damageDef = DamageDefOf.Scratch;
                    break;
                default:
                    damageDef = DamageDefOf.Cut;
                    break;
            }

            pawn.TakeDamage(new DamageInfo(damageDef, TrapDamageFactor.RandomInRange));
        }

        // The pawn's name is joined directly to the translated description, with no separator
        // added here.
        Find.LetterStack.ReceiveLetter("accident".Translate(), pawn.NameShortColored + "accidentdesc".Translate(), LetterDefOf.NegativeEvent, new TargetInfo(pawn.Position, map));
        return true;
    }
}
