/*
 * Walks the modify, stop and delete flows for an account service, opened from the viewer, the
 * listing or the start page, each through a Site session. Modify steps from dates to a position
 * and then to a summary and done, and the viewer reloads with the saved to date and subtractive
 * flag. Stop sets a to date, and delete removes an unbilled service from the listing. The last
 * test shows that a to date before the from date, or not using a position that is in billing, is
 * refused and keeps the user on the same page. Count tallies how often a text appears in the
 * markup.
 */
namespace Welririx.Billing.Tests
{
    using System.Linq;
    using Xunit;

    public class ModifyAndRemoveServiceTests
    {
        [Fact]
        public void ModifyFromTheViewerSavesDatesAndFlagsAndTheViewerRefreshes()
        {
            Site l_Site = new Site();
            l_Site.OpenService("viewer", 2);
            // The viewer for service 2 starts with one subtractive position; after position 1 is
            // marked, the summary and the refreshed viewer both show two.
            Assert.Equal(1, Count(l_Site.Html, "Service Position is Subtractive"));
            l_Site.Click("button1");
            Assert.Equal("Modify Account Service", l_Site.Title);
            Assert.Equal("01/01/2024", l_Site.Value("ebServiceFromDate"));

            // The new to date is posted with the first Next, which moves to the position page for
            // position 1.
            l_Site.Click("btnNext", "ebServiceToDate", "12/31/2027");
            Assert.Equal("1", l_Site.Value("Position"));
            Assert.Equal("W-1001", l_Site.Value("ebCurrentMeterId"));
            l_Site.Click("btnNext", "chkSubtractive", "on");
            l_Site.Click("btnNext");
            // After a further Next, btnNo leads to the summary page.
            l_Site.Click("btnNo");
            Assert.Contains("ModifyServiceInformationSummary.aspx", l_Site.Address.ToString());
            Assert.Equal(2, Count(l_Site.Html, "Service Position is Subtractive"));

            l_Site.Click("btnDone");
            Assert.Equal("Services: Infoviewer", l_Site.Title);
            Assert.Equal("12/31/2027", l_Site.Value("ebServiceToDate"));
            Assert.Equal(2, Count(l_Site.Html, "Service Position is Subtractive"));
        }

        [Fact]
        public void StopFromTheViewerSetsTheStopDateOfABilledService()
        {
            Site l_Site = new Site();
            l_Site.OpenService("viewer", 4);
            // button2 on the viewer opens the stop page for service 4.
            l_Site.Click("button2");
            Assert.Contains("RemoveServiceStopInformation.aspx", l_Site.Address.ToString());
            Assert.Equal("Stop Service", l_Site.Title);
            l_Site.Click("btnDone", "ebServiceToDate", "12/20/2026");
            Assert.Equal("Services: Infoviewer", l_Site.Title);
            Assert.Equal("12/20/2026", l_Site.Value("ebServiceToDate"));
        }

        [Fact]
        public void DeleteRemovesAnUnbilledServiceFromTheListing()
        {
            Site l_Site = new Site();
            l_Site.Open("listing", 2);
            Assert.Equal(new[] { "5", "9" }, l_Site.GridRows("gdAccountServices").Select(r => r[1]).ToArray());
            // Account 2 lists services 5 and 9; removing 9 goes straight to the deletion
            // confirmation.
            l_Site.OpenService("remove", 9);
            Assert.Contains("RemoveServiceDeletionConfirmation.aspx", l_Site.Address.ToString());
            l_Site.Click("btnYes");
            Assert.Contains("GRB Service sucessfully deleted.", l_Site.Text);
            // Closing after the delete returns a Close result, and the listing then keeps only
            // service 5.
            l_Site.Click("button1");
            Assert.Contains("Returned: Close", l_Site.Html);
            l_Site.Open("listing", 2);
            Assert.Equal(new[] { "5" }, l_Site.GridRows("gdAccountServices").Select(r => r[1]).ToArray());
        }

        [Fact]
        public void DateErrorsAndAStoredPositionInBillingAreRefused()
        {
            Site l_Site = new Site();
            l_Site.OpenService("modify", 6);
            // A to date before the from date is refused with a message box, and the page stays on
            // the dates step.
            l_Site.Click("btnNext", "ebServiceToDate", "01/01/2020");
            Assert.Equal("The to date must be later than the from date.", l_Site.MessageBox);
            Assert.Contains("ModifyServiceInformation.aspx", l_Site.Address.ToString());

            // Clearing the to date lets Next pass; marking the position as not used is then
            // refused because it is in billing.
            l_Site.Click("btnNext", "ebServiceToDate", "");
            l_Site.Click("btnNext", "chkDontUseService", "on");
            Assert.Equal("This service position is in billing: give it a to date instead of not using it.", l_Site.MessageBox);
            Assert.Contains("ModifyServicePositionInformation.aspx", l_Site.Address.ToString());

            l_Site.OpenService("remove", 6);
            // The stop page shows the same date error as page text rather than as a message box.
            l_Site.Click("btnDone", "ebServiceToDate", "01/01/2020");
            Assert.Contains("The to date must be later than the from date.", l_Site.Text);
            Assert.Contains("RemoveServiceStopInformation.aspx", l_Site.Address.ToString());
        }

        /// <summary>
        /// Counts occurrences by how much removing them shortens the text: 100 characters with two
        /// 30-character matches shrink to 40, and (100-40)/30 gives 2. Overlapping matches count
        /// once, and p_Part must not be empty, because String.Replace rejects an empty value to
        /// replace.
        /// </summary>
        private static int Count(string p_Text, string p_Part)
        {
            return (p_Text.Length - p_Text.Replace(p_Part, "").Length) / p_Part.Length;
        }
    }
}
