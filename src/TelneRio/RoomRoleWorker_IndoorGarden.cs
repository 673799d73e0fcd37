/*
 * Scores a room for the indoor garden role. It returns zero unless the room is enclosed, has at
 * least 100 cells, has at least 50 skylit cells and holds at least 10 growing or mature beauty
 * plants; otherwise other plants count once and beauty plants twice.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace TelneRio;

public class RoomRoleWorker_IndoorGarden : RoomRoleWorker
{
    public override float GetScore(Room room)
    {
        if (room.UsesOutdoorTemperature)
        {
            return 0f;
        }

        if (room.Cells.Count() < 100f)
        {
            return 0f;
        }

        var skyComp = room.Map.GetComponent<MapComp_Skylights>();
        // Skylit cells are those marked in the map's SkylightGrid, so the score follows the last
        // RegenGrid.
        if (room.Cells.Count(x => skyComp.SkylightGrid[room.Map.cellIndices.CellToIndex(x)]) < 50)
        {
            return 0f;
        }

        var ControlledPlants = 0;
        var Plants = 0;
        foreach (var item in room.ContainedAndAdjacentThings)
        {
            // Only plants in the Growing or Mature stage count; ContainedAndAdjacentThings also
            // counts plants in adjacent cells.
            if (item.def.category != ThingCategory.Plant || item is not RimWorld.Plant { LifeStage: PlantLifeStage.Growing or PlantLifeStage.Mature } plant)
            {
                continue;
            }

            if (plant.def.plant.purpose == PlantPurpose.Beauty)
            {
                ControlledPlants++;
            }
            else
            {
                Plants++;
            }
        }

        if (ControlledPlants < 10f)
        {
            return 0f;
        }

        // With 12 beauty plants and 20 others the score is 20 + 12 * 2 = 44.
        return Plants + ControlledPlants * 2f;
    }
}
