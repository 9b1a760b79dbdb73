namespace System.Database.Extend.Class
{
    /// <summary>
    /// 扩展处理类，由Common.Prepared()调用
    /// </summary>
    internal class Class1
    {
        /// <summary>
        /// 与Prepared()的其它步骤一样，不做任何处理
        /// </summary>
        public void ClassMethod1()
        {
        }
    }
}
