/*
 * Casts with as, giving null for null or for a non-T object.
 */
namespace EasyLayoutPrint.Utils
{
    public static class ObjectExtension
    {
        public static T AsCast<T>(this object src) where T : class
        {
            return src as T;
        }
    }
}
