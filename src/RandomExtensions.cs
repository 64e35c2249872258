/*
 * Shuffles the array in place by Fisher–Yates, swapping each tail slot with a random slot at or
 * before it.
 */
using System;

internal static class RandomExtensions
{
    public static void Shuffle<T>(this System.Random rng, T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            int k = rng.Next(n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }
}
