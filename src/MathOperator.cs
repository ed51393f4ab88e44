namespace BXP
{
    /// <summary>
    /// How a requirement compares a value with its Value and Value2. The "Op" attribute names one
    /// of these, or writes its symbol (==, !=, &lt;, &lt;=, &gt;, &gt;=).
    /// </summary>
    public enum MathOperator
    {
        Equal,
        NotEqual,
        Less,
        LessEqual,
        Greater,
        GreaterEqual,
        /// <summary>
        /// Value to Value2, both included.
        /// </summary>
        Between
    }
}
