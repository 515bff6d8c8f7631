namespace Uncle
{
    /// <summary>
    /// A kind of mission condition, chosen by type name in ConditionsData.
    /// </summary>
    public interface ICondition
    {
    }
}
