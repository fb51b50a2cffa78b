/*
 * Exercises TimedDictionary: sliding expiry measured with real sleeps, the argument check on a
 * negative timeout, and writes through the non-generic IDictionary with a wrongly typed key.
 */
using System;
using System.Collections;
using System.Threading;
using Galvetix.Collections.Generic;
using Xunit;

namespace Galvetix.Tests
{
    public class TimedDictionaryTests
    {
        [Fact]
        public void ReadsRenewAnEntryThatOtherwiseExpires()
        {
            using (var dictionary = new TimedDictionary<string, int>(TimeSpan.FromSeconds(1)))
            {
                dictionary.Add("a", 1);
                // With a one-second timeout, the read at 600 ms is expected to restart the entry's
                // clock, so the check at 1200 ms still finds it; 1500 ms with no access then
                // outlasts the timeout.
                Thread.Sleep(600);
                Assert.Equal(1, dictionary["a"]);
                Thread.Sleep(600);
                Assert.True(dictionary.ContainsKey("a"));
                Thread.Sleep(1500);
                Assert.False(dictionary.ContainsKey("a"));
            }
        }

        [Fact]
        public void RefusesNegativeTimeoutWithResourceMessage()
        {
            var error = Assert.Throws<ArgumentOutOfRangeException>(() => new TimedDictionary<string, int>(TimeSpan.FromSeconds(-1)));
            Assert.Equal("timeout", error.ParamName);
            // StartsWith rather than Equal, since the exception's Message also carries the
            // parameter name after the resource text.
            Assert.StartsWith("'timeout' should be a must be a positive value.", error.Message);
        }

        [Fact]
        public void IsWritableThroughIDictionary()
        {
            IDictionary dictionary = new TimedDictionary<string, int>();
            Assert.False(dictionary.IsReadOnly);
            dictionary.Add("a", 1);
            Assert.Equal(1, dictionary["a"]);
            var error = Assert.Throws<ArgumentException>(() => dictionary.Add(2, 1));
            Assert.Equal("key", error.ParamName);
        }
    }
}
