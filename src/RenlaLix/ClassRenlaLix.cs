/*
 * Declares shared RenlaLix enums for bowel, hygiene and thirst categories, fixture kinds and
 * quality, contamination levels and pipe kinds, plus a food-dispenser contract. ElveRia has its
 * own PipeType with the same members, but it is a separate type, so values must be cast to move
 * between the two.
 */
using RenlaLix;
using Verse.AI;
using Verse;
using RimWorld;

namespace RenlaLix
{
    /// <summary>
    /// The byte-backed category enums give each member an explicit value, so the lowest category is
    /// 0 and the values rise in declared order.
    /// </summary>
    public enum BowelCategory : byte { Busting = 0, needBathroom = 1, Empty = 2 }
    public enum ContaminationLevel { Treated = 0, Untreated = 1, Contaminated = 2 }
    public enum FixtureQuality { shabby = 0, normal = 1, fine = 2, luxury = 3 }
    public enum FixtureType { Undefined = 0, Basin = 1, Bath = 2, Toilet = 3, Litter = 4 }
    public enum HygieneCategory : byte { Filthy = 0, Grimy = 1, Fine = 2, Clean = 3, Squeaky = 4 }

    public interface IFoodDispenser
    {
        ThingOwner GetDirectlyHeldThings();
        ThingDef PickMeal(Pawn p);
        Thing TryDispenseFood(Pawn pawn, int count);
    }

    public enum PipeType
    {
        Sewage,
        Air,
        Heating,
        Water
    }
    public enum ThirstCategory : byte { Parched = 0, Thirsty = 1, Hydrated = 2 }
}
namespace ElveRia
{
    public enum PipeType
    {
        Sewage,
        Air,
        Heating,
        Water
    }
}
