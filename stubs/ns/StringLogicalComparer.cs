// Stand-in for the "ns" natural-order string comparer StringLogicalComparer,
// an outside source file that no registry serves. The comparison is handed on to the NuGet package
// NaturalSort.Extension: digits compare by value ("2" before "10"), letters case-insensitively.
using System.Collections.Generic;
using NaturalSort.Extension;

namespace ns
{
  public static class StringLogicalComparer
  {
    private static readonly IComparer<string> natural = System.StringComparison.OrdinalIgnoreCase.WithNaturalSort();

    public static int Compare(string s1, string s2)
    {
      return natural.Compare(s1, s2);
    }
  }
}
