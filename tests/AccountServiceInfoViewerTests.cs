/*
 * Exercises the account service info viewer through a Site harness. It opens the viewer for
 * service keys 2 to 5 and 99, then checks the rendered field values, fieldset legends, meter
 * reading grid rows and the pages reached by clicking. Each test builds its own Site, so no state
 * carries between tests. The keys cover a water, a sewer, a storm and a generic service, plus a
 * key that loads nothing and falls back to the account services listing.
 */
namespace Welririx.Billing.Tests
{
    using System.Linq;
    using Xunit;

    public class AccountServiceInfoViewerTests
    {
        [Fact]
        public void WaterViewerShowsSummaryPositionsMetersReadingsAndZooms()
        {
            Site l_Site = new Site();
            l_Site.OpenService("viewer", 2);
            Assert.Equal("Services: Infoviewer", l_Site.Title);
            Assert.Equal("WTR", l_Site.Value("ebServiceName"));
            Assert.Equal("Active", l_Site.Value("ebServiceStatusDescription"));
            Assert.Equal("East district", l_Site.Value("ebServiceAreaDescription"));
            Assert.Equal("25", l_Site.Value("ebCustomField1"));
            Assert.Equal("Monthly", l_Site.Value("ebBillingFrequencyDescription"));
            Assert.Equal("10/01/2026", l_Site.Value("ebLastBilledFromDate"));
            Assert.Equal("R12 - 40", l_Site.Value("ebSequence2"));
            Assert.Contains("Service Position used for Days Between Readings Evaluation", l_Site.Html);
            Assert.Equal(2, l_Site.Legends.Count(l => l == "WATER METER"));
            // Each row drops its first cell and joins the rest with spaces, so an empty second
            // cell becomes a leading space, as in the 2026-08-31 and 2024-01-02 rows; rows are
            // expected newest first.
            var l_Readings = l_Site.GridRows("gdMeterReading").Select(r => string.Join(" ", r.Skip(1))).ToArray();
            Assert.Equal(new[] { "3 2026-10-31 1237 13 13 REG", "2 2026-09-30 1224 14 14 REG", " 2026-08-31 1210 15 15 REG", " 2024-01-02 1020 0 0 INI" }, l_Readings);
            // Searching only from W-1002 onward makes the header check apply to the second meter's
            // section rather than the first.
            Assert.Contains("<th>High Reading</th>", l_Site.Html.Substring(l_Site.Html.IndexOf("W-1002")));

            // EventOf supplies the event target bound to the named field; the Meter page must be
            // closed with btnClose before the next zoom can be clicked.
            l_Site.Click(l_Site.EventOf("ebMeterID"));
            Assert.Equal("Meter", l_Site.Title);
            Assert.Contains("Meter W-1001 (asset 2)", l_Site.Html);
            l_Site.Click("btnClose");
            // The zoom event name is used as it stands; the bill page opened shows bill 3, the
            // same number that leads the newest reading row.
            l_Site.Click(l_Site.EventOf("|zoom|gcBill"));
            Assert.Contains("Bill 3: 11/05/2026", l_Site.Html);
            l_Site.Click("btnClose");

            // Leaving the viewer hands control back to the caller, which renders the returned
            // marker.
            l_Site.Click("button3");
            Assert.Contains("<p id=\"returned\">", l_Site.Html);
        }

        [Fact]
        public void SewerViewerShowsItsMeterAndBilledReading()
        {
            Site l_Site = new Site();
            l_Site.OpenService("viewer", 3);
            Assert.Equal("SWR", l_Site.Value("ebServiceName"));
            Assert.Contains("SEWER METER", l_Site.Legends);
            Assert.Contains("Readings are not shown on Bill", l_Site.Html);
            // Only the second cell of each sewer reading row is compared: the first row has it
            // empty and the second has 4.
            Assert.Equal(new[] { "", "4" }, l_Site.GridRows("gdMeterReading").Select(r => r[1]).ToArray());
        }

        [Fact]
        public void StormViewerOpensForAStormServiceAndExpandsPriorMeters()
        {
            Site l_Site = new Site();
            l_Site.OpenService("viewer", 4);
            Assert.Equal("1250.5", l_Site.Value("ebCustomField2"));
            Assert.Contains("Annual Amount is Prorated When Service Starts", l_Site.Html);
            // Empty legends are filtered out, leaving exactly these four sections in this order.
            Assert.Equal(new[] { "SERVICE", "SERVICE POSITION", "STORM METER", "READINGS" }, l_Site.Legends.Where(l => l != "").ToArray());

            // Expanding prior meters for position 5 relabels the current storm meter and adds two
            // exchanged ones; it also removes the link, so it can't be clicked twice.
            l_Site.Click(l_Site.EventOf("lblViewPriorMeters5"));
            Assert.Equal(new[] { "STORM METER - CURRENT", "STORM METER - EXCHANGED", "STORM METER - EXCHANGED" },
                l_Site.Legends.Where(l => l.StartsWith("STORM METER")).ToArray());
            Assert.Contains("T-2900", l_Site.Html);
            Assert.DoesNotContain("lblViewPriorMeters", l_Site.Html);
        }

        [Fact]
        public void GenericViewerShowsTheSummaryOnly()
        {
            Site l_Site = new Site();
            l_Site.OpenService("viewer", 5);
            Assert.Equal("TWS", l_Site.Value("ebServiceName"));
            Assert.Contains(">Waste types</label>", l_Site.Html);
            Assert.Equal("3", l_Site.Value("ebCustomField1"));
            // A generic service has no position, meter or reading sections, so SERVICE is the only
            // non-empty legend.
            Assert.Equal(new[] { "SERVICE" }, l_Site.Legends.Where(l => l != "").ToArray());
        }

        [Fact]
        public void AServiceKeyThatLoadsNothingOpensNoViewer()
        {
            Site l_Site = new Site();
            // Key 99 loads nothing, so the viewer is never shown and the listing comes back with a
            // not-found message.
            l_Site.OpenService("viewer", 99);
            Assert.Contains("Account service 99 not found", l_Site.Html);
            Assert.Contains("<h2>Account services</h2>", l_Site.Html);
        }
    }
}
