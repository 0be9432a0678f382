/*
 * Adds an extension that overwrites every element of an array in place with one value.
 */
namespace Fensatix.Interact.Server
{
    using System.Runtime.Serialization.Json;

    public static class ArrayExtensions
    {
        public static void Fill<T>(this T[] originalArray, T with)
        {
            for (int i = 0; i < originalArray.Length; i++)
            {
                originalArray[i] = with;
            }
        }
    }
}
