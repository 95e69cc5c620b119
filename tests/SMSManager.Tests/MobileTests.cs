/*
 * Pins down how Mobile.FilterNumbers cleans a comma-separated list and how Mobile.IsTrueNumber
 * judges a single number and rewrites it in place.
 */
using SMSManager;
using Xunit;

namespace SMSManager.Tests
{
    public class MobileTests
    {
        [Fact]
        public void FilterNumbersKeepsValidNumbersAndDropsRepeatsOnlyWhenAsked()
        {
            string numbers = "201001234567/12345,201112345678,201001234567";
            // The "/12345" suffix is cut off and the number before it kept; without the second
            // argument the repeated number stays in the list.
            Mobile.FilterNumbers(ref numbers);
            Assert.Equal("201001234567,201112345678,201001234567", numbers);

            numbers = "201001234567/12345,201112345678,201001234567";
            Mobile.FilterNumbers(ref numbers, true);
            Assert.Equal("201001234567,201112345678", numbers);

            // Either way, the entry with a space and a dash adds nothing here: only the first
            // number is left.
            numbers = "201001234567,20100 123-4567";
            Mobile.FilterNumbers(ref numbers, true);
            Assert.Equal("201001234567", numbers);
        }

        [Fact]
        public void IsTrueNumberKeepsLatinDigitsAndCutsLeadingZeros()
        {
            string number = "212345678";
            Assert.True(Mobile.IsTrueNumber(ref number));
            Assert.Equal("212345678", number);

            number = "00201001234567";
            Assert.True(Mobile.IsTrueNumber(ref number));
            // Only one of the two leading zeros is cut, so 00201001234567 becomes 0201001234567.
            Assert.Equal("0201001234567", number);
        }

        [Theory]
        [InlineData("12345678")]
        [InlineData("1234567890123456")]
        public void IsTrueNumberRefusesTooShortOrTooLong(string number)
        {
            // Nine digits (212345678) and thirteen (0201001234567) pass above, while eight and
            // sixteen digits are refused.
            Assert.False(Mobile.IsTrueNumber(ref number));
        }
    }
}
