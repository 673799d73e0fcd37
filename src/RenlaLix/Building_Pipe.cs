using Verse;

namespace RenlaLix
{
    public class Building_Pipe : Building
    {
    }
}
