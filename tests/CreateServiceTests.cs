/*
 * Drives the add-service wizard from the service page through the service position pages to the
 * summary. Clicks post field values with a button, and an address search popup fills a position's
 * address and current meter. The first test then reopens the account from the sample listing and
 * views the new service, so it depends on the created data staying in the same Site. The other
 * tests check that positions keep their order through create and modify, and that the wizard
 * refuses bad input with messages.
 */
namespace Welririx.Billing.Tests
{
    using System.Linq;
    using System.Text.RegularExpressions;
    using Xunit;

    public class CreateServiceTests
    {
        [Fact]
        public void CreatesAWaterServiceWithTwoAccountPositionsAndOneFoundThroughThePopup()
        {
            Site l_Site = new Site();
            l_Site.Open("create", 4);
            Assert.Equal("Add Service", l_Site.Title);
            // Posting the service name alone fills its description and relabels the custom fields
            // for that kind of service.
            l_Site.Click("ebServiceName", "ebServiceName", "WTR");
            Assert.Equal("Metered water", l_Site.Value("ebServiceDescription"));
            Assert.Contains(">Connection size (mm)</label>", l_Site.Html);
            l_Site.Click("ebServiceStatusName", "ebServiceStatusName", "A");
            Assert.Equal("Active", l_Site.Value("ebServiceStatusDescription"));

            // Submitting a from date and custom field 1 moves to the position page, prefilled with
            // an account address and its current meter.
            l_Site.Click("button1", "ebServiceFromDate", "12/01/2026", "ebCustomField1", "32");
            Assert.Contains("CreateServicePositionInformation.aspx", l_Site.Address.ToString());
            Assert.Equal("40 Quarry Street, Westfield W3 1EF", l_Site.Value("ebAddress"));
            Assert.Equal("W-2001", l_Site.Value("ebCurrentMeterId"));
            // Position shows 2 after the first Next, so the account supplies two prefilled
            // positions before the add-another question.
            l_Site.Click("btnNext", "chkUseFordaysBetweenReading", "on");
            Assert.Equal("2", l_Site.Value("Position"));
            l_Site.Click("btnNext");
            Assert.Contains("Do you want to add another Service Position for this service?", l_Site.Text);

            l_Site.Click("btnYes");
            l_Site.Click("btnMapDrawer");
            Assert.Equal("Search", l_Site.Title);
            // The search lists two addresses; column 2 of each grid row holds the address.
            l_Site.Click("btnSearch", "ebSearchAddress", "Harbour");
            Assert.Equal(new[] { "12 Harbour Road, Eastport E1 4AB", "14 Harbour Road, Eastport E1 4AB" }, l_Site.GridRows("gdSearch").Select(r => r[2]).ToArray());
            // Index "1" is zero-based and picks 14 Harbour Road, whose current meter fills in too.
            l_Site.Click("btnSelect", "gdSearch$sel", "1");
            Assert.Equal("14 Harbour Road, Eastport E1 4AB", l_Site.Value("ebAddress"));
            Assert.Equal("W-2101", l_Site.Value("ebCurrentMeterId"));
            // A second position ticking days between readings raises a question; No dismisses it,
            // and the next btnNext goes on without adding a position.
            l_Site.Click("btnNext", "chkUseFordaysBetweenReading", "on");
            Assert.Equal("Another service position is already used for days between readings. Use this one instead?", l_Site.MessageBox);
            l_Site.Click("__msg|No");
            l_Site.Click("btnNext");
            l_Site.Click("btnNo");

            Assert.Contains("CreateServiceInformationSummary.aspx", l_Site.Address.ToString());
            // Three positions reach the summary, each with its own meter section, and at least one
            // shows no current meter.
            Assert.Equal(3, l_Site.Legends.Count(l => l == "METER INFORMATION"));
            Assert.Contains("No current meter found!", l_Site.Text);
            l_Site.Click("button2");
            Assert.Contains("Returned: Refresh", l_Site.Html);

            // The new service's key is read from the WTR row of the sample listing so that the
            // viewer can confirm the saved field value and all three positions.
            l_Site.Open("sample", 4);
            string[] l_Row = l_Site.GridRows("gdAccountServices").Single(r => r[2] == "WTR");
            l_Site.OpenService("viewer", int.Parse(l_Row[1]));
            Assert.Equal("32", l_Site.Value("ebCustomField1"));
            Assert.Equal(3, l_Site.Legends.Count(l => l == "SERVICE POSITION"));
            Assert.Contains("14 Harbour Road, Eastport E1 4AB", l_Site.Text);
        }

        /// <summary>The addresses and positions of the summary's service positions, in order.</summary>
        private static string[] SummaryPositions(Site p_Site)
        {
            // Each match joins the bracketed address and position number with a space, for example
            // "40 Quarry Street, Westfield W3 1EF 1".
            return Regex.Matches(p_Site.Text, @"Address \[([^\]]*)\] Remove Service Position Position \[(\d+)\]").Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
        }

        [Fact]
        public void AnAddressChosenForTheFirstOfTwoPositionsKeepsItsPlaceInCreateAndModify()
        {
            Site l_Site = new Site();
            l_Site.Open("create", 5);
            l_Site.Click("ebServiceName", "ebServiceName", "WTR");
            l_Site.Click("button1", "ebServiceFromDate", "12/01/2026", "ebCustomField1", "32");
            l_Site.Click("btnMapDrawer");
            l_Site.Click("btnSearch", "ebSearchAddress", "Quarry");
            l_Site.Click("btnSelect", "gdSearch$sel", "0");
            l_Site.Click("btnNext");
            l_Site.Click("btnNext");
            l_Site.Click("btnNo");
            // The Quarry address chosen on the first position stays first, ahead of the second
            // prefilled address.
            Assert.Equal(new[] { "40 Quarry Street, Westfield W3 1EF 1", "14 Harbour Road, Eastport E1 4AB 2" }, SummaryPositions(l_Site));

            // Modifying service 2 passes the service page, then replaces the first position's
            // address through the popup.
            l_Site.OpenService("modify", 2);
            l_Site.Click("btnNext");
            l_Site.Click("btnMapDrawer");
            l_Site.Click("btnSearch", "ebSearchAddress", "Harbour");
            l_Site.Click("btnSelect", "gdSearch$sel", "1");
            l_Site.Click("btnNext");
            // Yes moves the days-between-readings flag to this position before the remaining
            // positions are stepped through.
            l_Site.Click("__msg|Yes");
            l_Site.Click("btnNext");
            l_Site.Click("btnNext");
            l_Site.Click("btnNo");
            Assert.Equal(new[] { "14 Harbour Road, Eastport E1 4AB 1", "12 Harbour Road, Eastport E1 4AB 2" }, SummaryPositions(l_Site));
        }

        [Fact]
        public void RefusesADuplicateServiceBadDatesAndADuplicatePosition()
        {
            Site l_Site = new Site();
            l_Site.Open("create", 2);
            l_Site.Click("ebServiceName", "ebServiceName", "WTR");
            // The account already has an active WTR service, so the wizard stays on the service
            // page with a message.
            l_Site.Click("button1", "ebServiceFromDate", "12/01/2026");
            Assert.Equal("An active service of this kind already exists on the account.", l_Site.MessageBox);
            Assert.Contains("CreateServiceInformation.aspx", l_Site.Address.ToString());

            l_Site.Click("ebServiceName", "ebServiceName", "QTY");
            // A to date earlier than the from date is refused.
            l_Site.Click("button1", "ebServiceFromDate", "12/01/2026", "ebServiceToDate", "11/01/2026");
            Assert.Equal("The to date must be later than the from date.", l_Site.MessageBox);
            l_Site.Click("button1", "ebServiceFromDate", "");
            Assert.Contains("Service From: a value is required", l_Site.Text);

            l_Site.Open("create", 4);
            l_Site.Click("ebServiceName", "ebServiceName", "STM");
            l_Site.Click("button1", "ebServiceFromDate", "12/01/2026");
            Assert.Contains("Do you want to add Service Position for this service?", l_Site.Text);
            // The same address is added twice; the second Next is refused as a duplicate and the
            // wizard stays on the position page.
            for (int i = 0; i < 2; i++)
            {
                l_Site.Click("btnYes");
                l_Site.Click("btnMapDrawer");
                l_Site.Click("btnSearch", "ebSearchAddress", "12 Harbour");
                l_Site.Click("btnSelect", "gdSearch$sel", "0");
                l_Site.Click("btnNext");
            }
            Assert.Equal("This address and position is already a service position of this service.", l_Site.MessageBox);
            Assert.Contains("CreateServicePositionInformation.aspx", l_Site.Address.ToString());
        }
    }
}
