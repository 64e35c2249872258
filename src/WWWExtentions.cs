/*
 * Adds hasError to WWW; it is true when the error text is non-empty.
 */
using UnityEngine;

static class WWWExtentions
{
    public static bool hasError(this WWW www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            return true;
        }
        return false;
    }
}
