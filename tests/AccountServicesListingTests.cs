/*
 * Checks the account services grid under two callers, "listing" for accounts 3 and 5 and "sample"
 * for account 2. Selection posts btnSelect together with a zero-based row index in
 * gdAccountServices$sel, and the page opened depends on the caller. Closing that page returns to
 * the listing.
 */
namespace Welririx.Billing.Tests
{
    using System.Linq;
    using Xunit;

    public class AccountServicesListingTests
    {
        [Fact]
        public void ListingShowsTheAccountsOtherServicesAndSelectOpensTheTradeWasteInformation()
        {
            Site l_Site = new Site();
            l_Site.Open("listing", 3);
            Assert.Equal("Account Services", l_Site.Title);
            var l_Rows = l_Site.GridRows("gdAccountServices");
            Assert.Equal(new[] { "7", "8" }, l_Rows.Select(r => r[1]).ToArray());
            // After the first cell, the row holds the service key, the service name and a label
            // text.
            Assert.Equal(new[] { "7", "QTY", "Fire line units" }, l_Rows[0].Skip(1).ToArray());

            // Index "1" is zero-based, so it picks the second row, service 8.
            l_Site.Click("btnSelect", "gdAccountServices$sel", "1");
            Assert.Equal("Trade Waste Information", l_Site.Title);
            Assert.Contains("Account service 8: GRB - Garbage collection", l_Site.Html);

            l_Site.Click("btnClose");
            Assert.Equal("Account Services", l_Site.Title);
        }

        [Fact]
        public void TradeWasteSampleCallerListsMeterBasedServicesAndOpensTheSample()
        {
            Site l_Site = new Site();
            l_Site.Open("sample", 2);
            Assert.Equal(new[] { "2", "3", "4" }, l_Site.GridRows("gdAccountServices").Select(r => r[1]).ToArray());

            // Index "2" picks the third row, service 4, which opens the sample page rather than
            // the information page.
            l_Site.Click("btnSelect", "gdAccountServices$sel", "2");
            Assert.Equal("Trade Waste Sample", l_Site.Title);
            Assert.Contains("Account service 4: STM - Storm water", l_Site.Html);
        }

        [Fact]
        public void AccountWithoutServicesShowsAnEmptyGridAndSelectDoesNothing()
        {
            Site l_Site = new Site();
            l_Site.Open("listing", 5);
            Assert.Empty(l_Site.GridRows("gdAccountServices"));

            // With an empty grid and no index posted, Select leaves the page unchanged.
            l_Site.Click("btnSelect");
            Assert.Equal("Account Services", l_Site.Title);
            // The search starts after the style block so that a style rule naming wError can't
            // match; only rendered markup is checked.
            Assert.DoesNotContain("wError", l_Site.Html.Substring(l_Site.Html.IndexOf("</style>")));
        }
    }
}
