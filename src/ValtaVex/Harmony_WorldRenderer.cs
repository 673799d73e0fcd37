using Verse;
namespace ValtaVex
{
}
