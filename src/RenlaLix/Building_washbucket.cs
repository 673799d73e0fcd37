/*
 * Each use burns one unit of refuelable fuel. Its water counts as Contaminated only when its pipe
 * net reports contamination; otherwise it is Untreated.
 */
using RimWorld;
using Verse;

namespace RenlaLix;

public class Building_washbucket : Building_WaterTrough
{
    public void UseBucket()
    {
        GetComp<CompRefuelable>()?.ConsumeFuel(1f);
    }

    public ContaminationLevel ContamLevel()
    {
        return GetComp<CompPipe>()?.pipeNet?.IsNetContaminated() == true ? ContaminationLevel.Contaminated : ContaminationLevel.Untreated;
    }
}
