/*
 * A room role def that DefOf loading fills by field name.
 */
using RimWorld;
using Verse;

namespace TelneRio;

[DefOf]
public static class DubDef
{
    public static RoomRoleDef IndoorGarden;
}
