/*
 * Comparison operators for WHERE conditions. Program passes GREATER_THAN to ORMaps.GetEntitys.
 */
namespace System.Database
{
    /// <summary>
    /// WHERE条件中的比较符号
    /// </summary>
    public enum Operation
    {
        EQUAL,
        NOT_EQUAL,
        GREATER_THAN,
        GREATER_EQUAL,
        LOWER_THAN,
        LOWER_EQUAL,
        LIKE,
        NOT_LIKE,
        IS_NULL,
        IS_NOT_NULL,
        IN,
        NOT_IN
    }
}
