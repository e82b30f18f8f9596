/*
 * Copies a slice of an array into a new array of the requested length.
 */
namespace ThunderboltShareCore
{

public static class ArrayUtil
{
    public static T[] SubArray<T>(this T[] data, int index, int length)
    {
        T[] result = new T[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }
}
}
