using System.Collections;

public class IntegerComparer : IComparer
{
    public int Compare(object x, object y)
    {
        int _a = (int)x;
        int _b = (int)y;

        // Zero sorts after every other value; for example 3, 0, 1 becomes 1, 3, 0. When both
        // values are zero this returns 0, so zeros compare as equal.
        if (_a == 0) { return _b == 0 ? 0 : 1; }
        if (_b == 0) { return -1; }

        return _a.CompareTo(_b);
    }
}
