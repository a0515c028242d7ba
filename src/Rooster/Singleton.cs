namespace Rooster
{
    /// <summary>
    /// One instance for the whole run, made on first access whether or not a scene holds one.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
