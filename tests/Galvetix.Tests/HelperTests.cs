/*
 * Exercises small helpers: an equality comparer built from a member selector, a ForEach that
 * checks for null, a Where that walks a tree through a selector of children, GetDueTimeOfDay on a
 * TimeSpan, and the nesting of Scope<T>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Collections.Generic;
using Galvetix.Threading;
using Xunit;

namespace Galvetix.Tests
{
    public class HelperTests
    {
        private sealed class Node
        {
            public int Value;
            public Node[] Children;
        }

        [Fact]
        public void MemberEqualityComparerComparesBySelectedMember()
        {
            var words = new[] { "apple", "avocado", "banana" };
            // Distinct keeps the first word for each first letter, so avocado is dropped after
            // apple.
            var byFirstLetter = words.Distinct(MemberEqualityComparer<string>.Default(word => word[0])).ToArray();
            Assert.Equal(new[] { "apple", "banana" }, byFirstLetter);
        }

        [Fact]
        public void ForEachRunsActionAndNamesTheNullArgument()
        {
            int sum = 0;
            new[] { 1, 2, 3 }.ForEach(item => sum += item);
            Assert.Equal(6, sum);
            Assert.Equal("source", Assert.Throws<ArgumentNullException>(() => ((IEnumerable<int>)null).ForEach(item => { })).ParamName);
            Assert.Equal("action", Assert.Throws<ArgumentNullException>(() => new[] { 1 }.ForEach(null)).ParamName);
        }

        [Fact]
        public void TreeWhereFindsMatchingDescendants()
        {
            var tree = new[]
            {
                new Node { Value = 1, Children = new[] { new Node { Value = 2 }, new Node { Value = 3, Children = new[] { new Node { Value = 4 } } } } },
                new Node { Value = 6 },
            };
            // Leaf nodes have null Children, so the walk has to accept a null selector result. The
            // expected order 2, 4, 6 shows depth first, since a walk level by level would give 6
            // before 2.
            var even = tree.Where(node => node.Value % 2 == 0, node => node.Children).Select(node => node.Value);
            Assert.Equal(new[] { 2, 4, 6 }, even);
        }

        [Fact]
        public void DueTimeOfDayWrapsToTheNextDay()
        {
            var now = new DateTime(2026, 6, 10, 22, 0, 0, DateTimeKind.Local);
            // From 22:00, 06:00 lies eight hours ahead on the next day, while 23:00 lies one hour
            // ahead on the same day.
            Assert.Equal(TimeSpan.FromHours(8), TimeSpan.FromHours(6).GetDueTimeOfDay(now));
            Assert.Equal(TimeSpan.FromHours(1), TimeSpan.FromHours(23).GetDueTimeOfDay(now));
        }

        [Fact]
        public void ScopesNestAndUnwind()
        {
            using (new Scope<string>("outer"))
            {
                using (new Scope<string>("inner"))
                {
                    // The innermost open scope wins.
                    Assert.Equal("inner", Scope<string>.Current);
                }

                Assert.Equal("outer", Scope<string>.Current);
            }

            // Once both are disposed, Current falls back to null.
            Assert.Null(Scope<string>.Current);
        }
    }
}
