/*
 * Contract for a heat store: read-only flags and a capacity, plus a HeaterTemp that callers can
 * also set.
 */
namespace DubCore
{
    public interface HeatStore
    {
        bool ForRunningWater { get; }

        bool ThermostatControlled { get; }

        bool LowCap { get; }

        float HeaterTemp { get; set; }

        float GetStoreCapacity { get; }
    }
}
