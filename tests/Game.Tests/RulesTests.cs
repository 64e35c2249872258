/*
 * Checks that IntegerComparer sorts integers ascending except that zero goes last.
 */
using System.Collections;
using Xunit;

public class RulesTests
{
    [Fact]
    public void IntegerComparerSortsZeroLast()
    {
        var list = new ArrayList { 3, 0, 1 };
        list.Sort(new IntegerComparer());
        Assert.Equal(new object[] { 1, 3, 0 }, list.ToArray());
    }
}
