namespace AuroraChiller
{
    /// <summary>
    /// One reading of a chiller model; each model's items class says what it holds.
    /// </summary>
    public interface IMonitoringItems
    {
    }
}
