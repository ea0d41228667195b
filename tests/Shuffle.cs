using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCollectionOrderer("Shuffle", "Tests")]
[assembly: TestCaseOrderer("Shuffle", "Tests")]

public class Shuffle : ITestCollectionOrderer, ITestCaseOrderer
{
    static readonly string seed = Environment.GetEnvironmentVariable("SHUFFLE");
    static readonly Random r = new Random(int.Parse(seed ?? "0"));

    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> c)
    {
        List<ITestCollection> l = c.OrderBy(x => x.DisplayName).ToList();
        List<ITestCollection> o = seed == null ? c.ToList() : l.OrderBy(x => r.Next()).ToList();
        Console.WriteLine("[order] " + string.Join(" ", o.Select(x => x.DisplayName)));
        return o;
    }

    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> t) where T : ITestCase
    {
        return seed == null ? t : t.OrderBy(x => x.DisplayName).ToList().OrderBy(x => r.Next()).ToList();
    }
}
