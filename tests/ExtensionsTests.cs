/*
 * Tests the general helpers: word-boundary truncation, bounded stream copying, expression
 * evaluation that turns a fault into a false or default result, emptiness checks, Unix timestamps,
 * and walking a NameValueCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Xunit;

namespace ResultsExplorer.Tests
{
  public class ExtensionsTests
  {
    [Fact]
    public void TruncateCutsAtAWordAndAppendsTheEnd()
    {
      // The expected text keeps "Results of", the last whole word ending within 12 characters, and
      // then adds the dots, so the result is 13 characters long.
      Assert.Equal("Results of...", "Results of the analysis".Truncate(12));
      // a string no longer than the count is returned as it is
      Assert.Equal("abcde", "abcde".Truncate(5));
    }

    [Fact]
    public void StreamCopyStopsAtTheGivenSize()
    {
      // Each byte equals its index, so a byte read from a copy shows its source position.
      var source = new MemoryStream(Enumerable.Range(0, 100).Select(i => (byte)i).ToArray());
      var head = new MemoryStream();
      var rest = new MemoryStream();
      source.Copy(head, 10);
      source.Copy(rest);
      Assert.Equal(10, head.Length);
      // The second copy begins with byte 10, so the first copy left the source at position 10 and
      // the second continued from there rather than from the start.
      Assert.Equal(10, rest.ToArray()[0]);
      Assert.Equal(90, rest.Length);
      Assert.Throws<ArgumentNullException>(() => source.Copy(null));
    }

    [Fact]
    public void EvaluationSwallowsFaultsAndHelpersTellEmptiness()
    {
      string none = null;
      int length;
      // Reading Length on null throws, and each helper turns that into its own answer: true here,
      // false from TryEval, default 0 from Eval.
      Assert.True(Expression.IsNull(() => none.Length));
      Assert.False(Expression.TryEval(() => none.Length, out length));
      Assert.True(Expression.TryEval(() => "abc".Length, out length) && length == 3);
      Assert.Equal(0, Expression.Eval<int>(() => none.Length));

      Assert.True(Guid.Empty.IsNullOrEmpty() && new List<int>().IsNullOrEmpty() && ((object[])null).IsNullOrEmpty());
      Assert.False(Guid.NewGuid().IsNullOrEmpty() || new[] { "a" }.IsNullOrEmpty());
      // 86400000 is one day in milliseconds (24 × 3600 × 1000), so the timestamp is counted in
      // milliseconds from 1970-01-01.
      Assert.Equal(86400000, new DateTime(1970, 1, 2).ToUnixTimestamp());

      var query = new NameValueCollection { { "a", "1" }, { "b", "2" } };
      // Pairs is enumerated through Cast, so its items are objects that turn out to be
      // KeyValuePair values, produced in insertion order.
      Assert.Equal("a=1,b=2", string.Join(",", query.Pairs().Cast<KeyValuePair<string, string>>().Select(p => p.Key + "=" + p.Value)));
      var seen = new List<string>();
      query.ForEach((k, v) => seen.Add(k + v));
      Assert.Equal(new[] { "a1", "b2" }, seen);
    }
  }
}
