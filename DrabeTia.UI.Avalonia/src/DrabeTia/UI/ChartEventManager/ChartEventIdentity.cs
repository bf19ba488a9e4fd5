/*
 * Key for a chart event, made of an integer and an event type. Two identities are equal only when
 * both parts match, and the hash is built from the same two parts.
 */
namespace DrabeTia.UI.ChartEventManager;
public sealed class ChartEventIdentity
{
    private readonly int _hashCode;

    private readonly EnumChartEventType _chartEventType;

    public ChartEventIdentity(int hashCode, EnumChartEventType chartEventType)
    {
        _hashCode = hashCode;
        _chartEventType = chartEventType;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as ChartEventIdentity);
    }

    private bool Equals(ChartEventIdentity? chartEventIdentity)
    {
        return chartEventIdentity is not null &&
               _hashCode == chartEventIdentity._hashCode &&
               _chartEventType == chartEventIdentity._chartEventType;
    }

    /// <summary>
    /// The controller keys its table by this value rather than by the identity itself.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(_hashCode, _chartEventType);
    }
}
