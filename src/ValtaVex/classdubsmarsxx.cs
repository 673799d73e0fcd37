/*
 * Declares ValtaVex enums and interfaces that carry no behaviour of their own. The enums cover
 * fitness, activity, nutrient, BMI, oxygen and activity-level categories, pipe kinds, and crew,
 * mission, outfit and ship-configuration states. The interfaces are contracts for assignable
 * buildings, beacons and food dispensers. This PipeType is separate from the RenlaLix and
 * Rimatomics ones despite their shared member names.
 */
using RimWorld;
using RimWorld.Planet;
using System.Collections.Generic;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace ValtaVex
{
    /// <summary>
    /// FitnessCategory and O2Category give explicit byte values, with FitnessCategory rising from
    /// VeryUnfit 0 to Athelete 4.
    /// </summary>
    public enum FitnessCategory : byte { VeryUnfit = 0, Unfit = 1, Fit = 2, VeryFit = 3, Athelete = 4 };
    public enum Activity : byte {Losing, Maintaining, Gaining}
    public interface IAssignableBuilding
    {
        IEnumerable<Pawn> AssigningCandidates { get; }
        IEnumerable<Pawn> AssignedPawns { get; }
        int MaxAssignedPawnsCount { get; }
        void TryAssignPawn(Pawn pawn);
        void TryUnassignPawn(Pawn pawn);
    }
    public interface IBeacon
    {

        bool LitFam();
    }
    /// <summary>
    /// Not the same type as RenlaLix.IFoodDispenser; the two have different members.
    /// </summary>
    public interface IFoodDispenser
    {
        bool CanDispenseNow { get; }

        ThingDef DispensableDef { get; }

        ThingOwner container { get; }

        Thing TryDispenseFood(Pawn eater, Pawn actor);
        bool HasStockFor(ThingDef def);
    }
    public enum Nutrients
{
    Deficient,
    Low,
    Normal
}

public enum BMI
{
    Emaciated,
    Underweight,
    Normal,
    Overweight,
    Obese
}
/// <summary>
/// O2Category values rise from Hypoxia 0 to Safe 3.
/// </summary>
public enum O2Category : byte { Hypoxia = 0, VeryLow = 1, Low = 2, Safe = 3 }
    /// <summary>
    /// Members take the values 0 to 8 in declared order. HighVoltage is 0 here as in
    /// Rimatomics.PipeType, but a value still needs a cast to move between the two types.
    /// </summary>
    public enum PipeType
    {
        HighVoltage,
        Cooling,
        Steam,
        Sewage,
        Water,
        Gas,
        Liquid,
        Closed,
        blackGas
    }
    public enum ActivityLevel : byte
{
    None,
    Light,
    Normal,
    Heavy
}
    public enum crewStatus
{
    dead,
    alive,
    incapacitated,
    empty
}

public enum missionMode
{
    None,
    Colony,
    Rescue
}

/// <summary>
/// With no explicit values, Building is 0 and Suspended is 14, following declaration order.
/// </summary>
public enum missionStatus
{
    Building,
    Preparing,
    Launching,
    OnRoute,
    EntryPhase,
    Landing,
    Landed,
    Fueling,
    GoForLaunch,
    LaunchPhase,
    ExitPhase,
    Returning,
    ReEntryPhase,
    Destroyed,
    Suspended
}

public enum outfitStatus
{
    Empty,
    Full,
    noneNeeded
}

public enum shipConfig
{
    Crew,
    Cargo,
    Rescue
}
}
