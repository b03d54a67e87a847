/*
 * Checks three value converters by calling Convert and ConvertBack directly with the invariant
 * culture, without any binding. The decimal case sets the static DecimalConverter.Decimals first.
 * Its expected values come from the converter's rounding and parsing.
 */
using System.Globalization;
using LorroTix.Converters;
using Xunit;

namespace LorroTix.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void DecimalConverterRoundsMidpointsAwayFromZeroAndParsesBack()
        {
            // Decimals is static, so this setting also holds for every other DecimalConverter in
            // the same run. With 2 places, 2.345 rounds away from zero to 2.35; rounding to even
            // would give 2.34.
            DecimalConverter.Decimals = 2;
            var converter = new DecimalConverter();
            Assert.Equal(2.35m, converter.Convert(2.345m, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(0m, converter.Convert((decimal?)null, typeof(string), null, CultureInfo.InvariantCulture) ?? 0m);
            // Unparsable text comes back as 0 rather than throwing.
            Assert.Equal(0, converter.ConvertBack("abc", typeof(decimal), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void CountToVisibilityConverterFollowsItsParameter()
        {
            var converter = new CountToVisibilityConverter();
            Assert.Equal(true, converter.Convert(3, typeof(bool), "True", CultureInfo.InvariantCulture));
            // With the "False" parameter, a zero count also gives true.
            Assert.Equal(true, converter.Convert(0, typeof(bool), "False", CultureInfo.InvariantCulture));
        }

        [Fact]
        public void BooleanConverterInvertsBothWays()
        {
            var converter = new BooleanConverter();
            Assert.Equal(false, converter.Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.ConvertBack(false, typeof(bool), null, CultureInfo.InvariantCulture));
        }
    }
}
