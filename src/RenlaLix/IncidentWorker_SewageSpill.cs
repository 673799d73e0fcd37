/*
 * Fires a sewage spill on maps where at least one pipe net has a sewer. It picks a random pipe
 * from such a net, destroys it, and spawns thick faeces filth at or near where the pipe stood. A
 * standard letter then points at the filth.
 */
using System.Linq;
using HarmonyLib;
using RimWorld;
using Verse;

namespace RenlaLix;

internal class IncidentWorker_SewageSpill : IncidentWorker
{
    public override bool CanFireNowSub(IncidentParms parms)
    {
        var map = (Map)parms.target;
        return DubUtils.PipeNet(map).PipeNets.Any(x => x.Sewers.Any());
    }

    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;
        // The candidate pipes are all pipes of any net that has a sewer, not only the sewers
        // themselves.
        if (!DubUtils.PipeNet(map).PipeNets.Where(x => x.Sewers.Any()).SelectMany(x => x.Pipes)
            .TryRandomElement(out var pipe))
        {
            return false;
        }

        var loc = pipe.parent.Position;
        pipe.parent.Destroy(DestroyMode.KillFinalize);
        var filth = ThingMaker.MakeThing(DubDef.FilthFaeces) as Filth;
        object[] args = [loc, map, filth, true, IntVec3.Invalid, null];
        // Called by name through reflection. The found cell comes back in args[4], the out
        // parameter. If the call does not return true, the destroyed pipe's cell is used.
        var outPut = AccessTools.Method(typeof(GenPlace), "TryFindPlaceSpotNear").Invoke(null, args) is true ? (IntVec3)args[4] : loc;

        filth.thickness = 20;
        filth.ThickenFilth();
        GenSpawn.Spawn(filth, outPut, map);
        SendStandardLetter(parms, filth);
        return true;
    }
}
