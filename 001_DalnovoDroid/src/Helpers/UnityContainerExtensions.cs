/*
 * Adds a typed Resolve to UnityContainer that casts with as, so a result of another type comes
 * back as null.
 */
using Unity;



namespace Dalnovo.Droid.Helpers
{
    public static class UnityContainerExtensions
    {
        public static T Resolve<T> (this UnityContainer container) where T : class
        {
            return container.Resolve (typeof(T)) as T;
        }
    }
}
