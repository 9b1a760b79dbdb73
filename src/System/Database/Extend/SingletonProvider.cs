/*
 * Holds one instance per closed type T, created by the static field initializer.
 */
namespace System.Database.Extend
{
    /// <summary>
    /// 单例提供者：每个类型只创建一个实例
    /// </summary>
    internal class SingletonProvider<T> where T : new()
    {
        private static readonly T _instance = new T();

        public static T Instance
        {
            get { return _instance; }
        }
    }
}
