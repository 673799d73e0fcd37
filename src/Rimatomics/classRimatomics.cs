/*
 * Declares Rimatomics enums and small interfaces that hold no behaviour of their own. The enums
 * cover launch phases, build placement, fuel rod designations and states, upgrade states and
 * radioactive waste kinds. The interfaces are contracts for Greek-letter IDs, camouflage modes and
 * a fuel-life range filter.
 */
using Verse;

namespace Rimatomics
{
	public enum BuildStandingMode
	{
		Outside,
		Inside
	}

	public interface IAssignableGreek
	{
		int GreekID { get; set; }
	}

	public interface ICamoSelect
	{
		void SetMode(string mode);
		void SpawnedCamo();
	}

	public interface IFuelFilter
	{
		FloatRange FuelLifeFilter { get; set; }
	}



	public enum LaunchPhase
    {
        idle,
        hatch,
        countdown,
        clearTower
    }

	/// <summary>
	/// A separate enum from ValtaVex.PipeType; equal names such as HighVoltage are not
	/// interchangeable.
	/// </summary>
	public enum PipeType
	{
		HighVoltage,
		Cooling,
		Steam,
		ColdWater,
		Loom
	}

	public enum RodDesignate
	{
		None,
		Fuel,
		MOX,
		Remove
	}

	/// <summary>
	/// RodStatus has no explicit values, so Empty is 0 and New is 4, following declaration order.
	/// </summary>
	public enum RodStatus
	{
		Empty,
		Activated,
		Cracked,
		Spent,
		New
	}

	public enum UpgradeState
	{
		None,
		Installed,
		Install
	}

	public enum radsub
	{
		SpentFuel,
		CrackedFuel,
		Slag
	}
}
