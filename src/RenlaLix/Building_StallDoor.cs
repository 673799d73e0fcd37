/*
 * A door with no behaviour beyond what Building_Door provides.
 */
using RimWorld;

namespace RenlaLix;

public class Building_StallDoor : Building_Door
{
}
