namespace System.Database
{
    /// <summary>
    /// 排序方向
    /// </summary>
    public enum SortDirection
    {
        ASC,
        DESC
    }
}
