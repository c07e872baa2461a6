/*
 * Holds at most one shared object per type, keyed by the type's full name, so code can register an
 * instance once and fetch it later by type. The key comes from the type argument T rather than
 * from the instance's runtime type. Registration and lookup must therefore use the same T, for
 * example an interface on both sides.
 */
namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// 共有インスタンスコンテナ
    /// </summary>
    public class SharedInstanceContainer
    {
        /// <summary>
        /// インスタンスコレクション
        /// </summary>
        private readonly Dictionary<string, object> instances = [];

        /// <summary>
        /// インスタンス登録
        /// </summary>
        /// <typeparam name="T">登録するインスタンスの型</typeparam>
        /// <param name="instance">登録するインスタンス</param>
        /// <exception cref="InvalidOperationException">登録済みのインスタンス</exception>
        public void RegisterItem<T>(T instance)
        {
            var instanceTypeName = GetInstanceTypeName<T>();
            // TryAdd fails when the key already exists. Registering a second instance for the same
            // T therefore throws instead of replacing the first.
            if (instances.TryAdd(instanceTypeName, instance!) is false)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <typeparam name="T">インスタンスの型</typeparam>
        /// <returns>取得したインスタンス</returns>
        /// <exception cref="NullReferenceException">未登録のインスタンス</exception>
        public T GetItem<T>()
        {
            var instanceTypeName = GetInstanceTypeName<T>();
            var instance = instances.GetValueOrDefault(instanceTypeName);
            // A missing key and a stored null both come back as null here, so either case throws.
            if (instance is null)
            {
                throw new NullReferenceException();
            }

            return (T)instance;
        }

        /// <summary>
        /// ジェネリック型から文字列を取得
        /// </summary>
        /// <typeparam name="T">ジェネリック型</typeparam>
        /// <returns>Type.FullName</returns>
        private static string GetInstanceTypeName<T>()
        {
            // Keys are full names including the namespace, so types with the same short name in
            // different namespaces do not collide. ToString is used when FullName is null.
            return typeof(T).FullName ?? typeof(T).ToString();
        }
    }
}
