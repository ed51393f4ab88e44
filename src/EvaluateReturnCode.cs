namespace BXP
{
    /// <summary>
    /// What a requirement's EvaluateCore found: met, not met, or unable to tell (no data, or data
    /// it cannot read).
    /// </summary>
    public enum EvaluateReturnCode
    {
        SUCCESS,
        FAILURE,
        ERROR
    }
}
