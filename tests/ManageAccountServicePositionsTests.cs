/*
 * Drives the service position grid of the account service page through a Site session against the
 * running site. The tests cover adding, editing and deleting positions, setting and clearing an
 * initial meter reading from the readings popup, and the messages that refuse bad input. Each test
 * starts a fresh Site, so cookies and page state are never shared between tests.
 * NewTemplateService leaves a session on a new service with a definition already loaded, and
 * Answer clears a chain of confirmations. Every Click posts the form of the page last read, so the
 * calls must follow the page flow that the assertions check step by step.
 */
namespace Welririx.Billing.Tests
{
    using System.Linq;
    using Xunit;

    public class ManageAccountServicePositionsTests
    {
        /// <summary>
        /// Opens the new service page for account 3 and picks row 3 of the services popup, which
        /// the other tests list as the WTT per position template; that service starts with one
        /// position row.
        /// </summary>
        private static Site NewTemplateService()
        {
            Site l_Site = new Site();
            l_Site.Open("managenew", 3);
            // EventOf reads the event value from the page just loaded, so the popup opener must
            // already be on that page when it is clicked.
            l_Site.Click(l_Site.EventOf("lblLoadOrEditService"));
            // The popup's OK is posted with the grid selection field set to the row index, given
            // as a string.
            l_Site.Click("btnOk", "gdServices$sel", "3");
            return l_Site;
        }

        /// <summary>
        /// Clicks the named button for as long as a message box is on the page, so a save that asks
        /// several questions in a row gets the same answer to each; with no box shown it posts
        /// nothing.
        /// </summary>
        private static void Answer(Site p_Site, string p_Button)
        {
            while (p_Site.MessageBox != null) p_Site.Click("__msg|" + p_Button);
        }

        [Fact]
        public void AddsEditsAndRemovesAPositionThenSavesTheService()
        {
            Site l_Site = NewTemplateService();
            // The template starts with one position, so the added position is expected at row
            // index 1.
            Assert.Single(l_Site.GridRows("gdAccountServicePosition"));
            l_Site.Click(l_Site.EventOf("gdAccountServicePosition|add"));
            Assert.Equal("Add Service Position", l_Site.Title);
            // The address and the position number go in the same post as the meter details link,
            // and the page then fills the meter and route boxes from that address.
            l_Site.Click(l_Site.EventOf("lblLoadMeterDetails"), "AddressCtrl", "14 Harbour Road, Eastport E1 4AB", "ebPosition", "1");
            Assert.Equal("W-2101", l_Site.Value("ebMeterID"));
            Assert.Equal("R12", l_Site.Value("ebRouteID"));
            // Saving a position returns to the account services page rather than staying on the
            // position page.
            l_Site.Click("btnSaveSP", "ebSStartDate", "12/01/2026");
            Assert.Contains("ManageAccountServices.aspx", l_Site.Address.ToString());
            var l_Rows = l_Site.GridRows("gdAccountServicePosition");
            Assert.Equal(2, l_Rows.Count);
            Assert.Contains("14 Harbour Road, Eastport E1 4AB", l_Rows[1]);

            // Edit of row 1 targets the position that was just added.
            l_Site.Click(l_Site.EventOf("gdAccountServicePosition|edit|1"));
            Assert.Equal("Update Service Position", l_Site.Title);
            l_Site.Click("btnSaveSP", "ebConsumePer", "60");
            // The update raises at least one confirmation, and each is answered Yes.
            Answer(l_Site, "Yes");
            Assert.Contains("60", l_Site.GridRows("gdAccountServicePosition")[1]);

            // The first delete leaves one position; the second is refused because the address must
            // keep at least one.
            l_Site.Click(l_Site.EventOf("gdAccountServicePosition|delete|0"));
            Assert.Single(l_Site.GridRows("gdAccountServicePosition"));
            l_Site.Click(l_Site.EventOf("gdAccountServicePosition|delete|0"));
            Assert.Equal("At least one service position is needed at the address.", l_Site.MessageBox);
            l_Site.Click("__msg|Ok");

            // Saving the whole service needs a start date, and a successful save returns a Refresh
            // result in the page.
            l_Site.Click("btnSave", "ebStartDate", "12/01/2026");
            Answer(l_Site, "Yes");
            Assert.Contains("Returned: Refresh", l_Site.Html);
            l_Site.Open("sample", 3);
            // Column 2 of the listing holds the service code and column 1 the key; Single fails
            // unless exactly one WTT service exists for the account.
            string l_Key = l_Site.GridRows("gdAccountServices").Single(r => r[2] == "WTT")[1];
            l_Site.OpenService("manage", int.Parse(l_Key));
            Assert.Contains("14 Harbour Road, Eastport E1 4AB", l_Site.GridRows("gdAccountServicePosition").Single());
        }

        [Fact]
        public void SetsAndClearsAnInitialReadingFromTheReadingsPopup()
        {
            Site l_Site = new Site();
            l_Site.OpenService("manage", 2);
            l_Site.Click(l_Site.EventOf("gdAccountServicePosition|edit|0"));
            Assert.Equal("W-1001", l_Site.Value("ebMeterID"));
            l_Site.Click(l_Site.EventOf("lblSetInitMtrRead"));
            Assert.Equal("Meter Readings", l_Site.Title);
            // Column 3 of the readings grid holds the reading, and exactly one reading is offered.
            Assert.Equal(new[] { "1020" }, l_Site.GridRows("gdReadings").Select(r => r[3]).ToArray());
            l_Site.Click("btnOk", "gdReadings$sel", "0");
            Assert.Equal("1020", l_Site.Value("ebInitMReading"));
            Assert.Equal("01/02/2024", l_Site.Value("ebInitMtrReadingDateTime"));
            // Once a reading is set, the page offers a Reset button.
            Assert.Contains(">Reset</button>", l_Site.Html);

            l_Site.Click(l_Site.EventOf("lblClearInitMtrRead"));
            Assert.Equal("", l_Site.Value("ebInitMReading"));
            Assert.Equal("", l_Site.Value("ebInitMtrReadingDateTime"));
        }

        [Fact]
        public void RefusesMissingOrUnknownAddressesDuplicatesAndReadingsWithoutDates()
        {
            Site l_Site = NewTemplateService();
            l_Site.Click(l_Site.EventOf("gdAccountServicePosition|add"));
            // An empty save is refused for a missing address; each box is answered Ok before the
            // next try, because Click posts the page that holds the box.
            l_Site.Click("btnSaveSP");
            Assert.Equal("An address is required for position 0.", l_Site.MessageBox);
            l_Site.Click("__msg|Ok");
            l_Site.Click("btnSaveSP", "AddressCtrl", "99 Nowhere Street", "ebPosition", "1");
            Assert.Equal("The address of position 1 is not valid.", l_Site.MessageBox);
            l_Site.Click("__msg|Ok");
            // A known address where position 1 already exists gives the duplicate message instead
            // of the invalid address one.
            l_Site.Click("btnSaveSP", "AddressCtrl", "7 Mill Lane, Eastport E2 9CD", "ebPosition", "1");
            Assert.Equal("This position is already a service position at the address.", l_Site.MessageBox);
            l_Site.Click("__msg|Ok");

            l_Site.OpenService("manage", 6);
            l_Site.Click(l_Site.EventOf("gdAccountServicePosition|edit|0"));
            l_Site.Click("btnSaveSP");
            // Service 6's first position has no initial reading, so saving asks for confirmation
            // instead of refusing.
            Assert.Equal("No initial reading is set. Save the service position anyway?", l_Site.MessageBox);
            l_Site.Click("__msg|Yes");
            Assert.Contains("ManageAccountServices.aspx", l_Site.Address.ToString());
            l_Site.Click(l_Site.EventOf("gdAccountServicePosition|edit|0"));
            // Clearing the start date in the same post as the reading link gives a validation text
            // on the page, not a message box.
            l_Site.Click(l_Site.EventOf("lblSetInitMtrRead"), "ebSStartDate", "");
            Assert.Contains("Give the start date before setting the initial reading.", l_Site.Text);
        }
    }
}
