/*
 * Checks that StockListing codes 12 and 100 map to Hongkong and Other, that Shenzhen_GEM carries a
 * Description and that Hongkong has none.
 */
using System.ComponentModel;
using StockListingRelatedCode;
using Xunit;

namespace Tests
{
    public class StockListingTests
    {
        [Fact]
        public void CodeGivesListingAndDescriptionWhereSet()
        {
            Assert.Equal(StockListing.Hongkong, (StockListing)12);
            Assert.Equal(StockListing.Other, (StockListing)100);
            var field = typeof(StockListing).GetField(StockListing.Shenzhen_GEM.ToString());
            var description = (DescriptionAttribute)field.GetCustomAttributes(typeof(DescriptionAttribute), false)[0];
            Assert.Equal("深圳：创业板", description.Description);
            // A missing attribute gives an empty array rather than null, which is why Program's
            // FirstOrDefault yields null there.
            Assert.Empty(typeof(StockListing).GetField(StockListing.Hongkong.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false));
        }
    }
}
