/*
 * Checks saving of account services through a Site session. It covers quantity and service field
 * edits with the question of whether to copy them to the address service, and refusals for a
 * missing definition, a duplicate, a value outside the allowed list and bad dates. It also covers
 * a suspension over a date range with its adjustment, and adding and expiring trade waste types.
 * Each test uses a fresh Site, and tests that change stored data reopen the service afterwards to
 * show that the change was kept. AddressServiceValue reads the address service's value by loading
 * that definition into a new service of account 3, which moves the session off the page it was on.
 */
namespace Welririx.Billing.Tests
{
    using System.Linq;
    using Xunit;

    public class ManageAccountServicesSaveTests
    {
        /// <summary>
        /// Clicks the named button for as long as a message box is shown, so every question in a
        /// chain gets the same answer.
        /// </summary>
        private static void Answer(Site p_Site, string p_Button)
        {
            while (p_Site.MessageBox != null) p_Site.Click("__msg|" + p_Button);
        }

        [Fact]
        public void SavesEditedQuantitiesAndServiceFields()
        {
            Site l_Site = new Site();
            l_Site.OpenService("manage", 7);
            // A quantity that differs from the address service's value makes the save ask whether
            // to update the address service; answering Yes makes both values 4.
            l_Site.Click("btnSave", "ebQtyItemAtAddress2", "4");
            Assert.Equal("The values differ from those of the address service. Update the address service too?", l_Site.MessageBox);
            l_Site.Click("__msg|Yes");
            Assert.Equal("The account service was saved.", l_Site.MessageBox);
            Assert.Contains("Returned: Refresh", l_Site.Html);
            l_Site.OpenService("manage", 7);
            Assert.Equal("4", l_Site.Value("ebQtyItemAtAddress2"));
            // The address side is read through a new service of account 3, which shows that the
            // Yes answer reached the address service.
            Assert.Equal("4", AddressServiceValue(l_Site, "QTY", "ebQtyItemAtAddress2"));

            l_Site.OpenService("manage", 6);
            l_Site.Click("btnSave", "ebServiceField1", "40");
            // Answering No to every question lets the account service take 40 while the address
            // service keeps 25.
            Answer(l_Site, "No");
            l_Site.OpenService("manage", 6);
            Assert.Equal("40", l_Site.Value("ebServiceField1"));
            Assert.Equal("25", AddressServiceValue(l_Site, "WTR", "ebServiceField1"));
        }

        /// <summary>A value a new service of account 3 takes from the address service it is loaded from.</summary>
        private static string AddressServiceValue(Site p_Site, string p_Service, string p_Box)
        {
            // Leaves the session on the new service page, so callers must reopen any page they
            // need next.
            p_Site.Open("managenew", 3);
            p_Site.Click(p_Site.EventOf("lblLoadOrEditService"));
            // Column 2 of the services grid holds the code followed by the description, so the
            // code is matched as a prefix and the row's index is posted as the selection.
            p_Site.Click("btnOk", "gdServices$sel", p_Site.GridRows("gdServices").FindIndex(r => r[2].StartsWith(p_Service)).ToString());
            return p_Site.Value(p_Box);
        }

        [Fact]
        public void RefusesAnUnloadedDefinitionADuplicateAnInvalidFieldValueAndBadDates()
        {
            Site l_Site = new Site();
            l_Site.Open("managenew", 3);
            // Saving before a definition is loaded is refused with a message box.
            l_Site.Click("btnSave", "ebStartDate", "12/01/2026");
            Assert.Equal("Load a service definition first.", l_Site.MessageBox);
            l_Site.Click("__msg|Ok");
            l_Site.Click(l_Site.EventOf("lblLoadOrEditService"));
            // Row 0 is WTR, which account 3 already has active, so this save is refused as a
            // duplicate.
            l_Site.Click("btnOk", "gdServices$sel", "0");
            l_Site.Click("btnSave", "ebStartDate", "12/01/2026");
            Assert.Equal("An active account service of this kind already exists.", l_Site.MessageBox);

            l_Site.OpenService("manage", 2);
            l_Site.Click("btnSave", "ebServiceField1", "33");
            // Field value errors appear as page text listing the allowed values, not as a message
            // box.
            Assert.Contains("The value is not allowed. Allowed values: 20, 25, 32, 40", l_Site.Text);
            // The field is reset to an allowed value in the same post, so the only error left is a
            // stop date earlier than the start date.
            l_Site.Click("btnSave", "ebServiceField1", "25", "ebStopDate", "01/01/2020");
            Assert.Contains("The stop date must be later than the start date.", l_Site.Text);
            Assert.Contains("ManageAccountServices.aspx", l_Site.Address.ToString());
        }

        [Fact]
        public void SuspendsForARangeThatShowsOnReopening()
        {
            Site l_Site = new Site();
            l_Site.OpenService("manage", 4);
            l_Site.Click(l_Site.EventOf("lblSuspendService"));
            Assert.Equal("Suspend Service", l_Site.Title);
            // On the suspend popup, ebStopDate carries the to date; a to date before the from date
            // is refused.
            l_Site.Click("btnOk", "ebSuspendFromDate", "02/10/2026", "ebStopDate", "02/01/2026");
            Assert.Contains("The to date must be later than the from date.", l_Site.Text);
            // February 30 fails as a date, the error names the field, and the typed text stays in
            // the box.
            l_Site.Click("btnOk", "ebSuspendFromDate", "02/30/2026");
            Assert.Contains("Suspend From: not a date", l_Site.Text);
            Assert.Equal("02/30/2026", l_Site.Value("ebSuspendFromDate"));
            // A valid range closes the popup, and the page shows the range before anything is
            // saved.
            l_Site.Click("btnOk", "ebSuspendFromDate", "02/01/2026", "ebStopDate", "02/10/2026");
            Assert.Contains("Suspended from 02/01/2026 to 02/10/2026", l_Site.Text);

            // The first confirmation after Save is answered Yes before the suspension question
            // appears.
            l_Site.Click("btnSave");
            l_Site.Click("__msg|Yes");
            Assert.Equal("The service will be suspended from 02/01/2026 to 02/10/2026. Continue?", l_Site.MessageBox);
            l_Site.Click("__msg|Yes");
            // Only the start and end of the adjustment message are checked, so any amount that
            // ends in 3.00 inside the bracket passes.
            Assert.StartsWith("Service STM suspended from 02/01/2026 to 02/10/2026. An adjustment of (", l_Site.MessageBox);
            Assert.EndsWith("3.00) was made.", l_Site.MessageBox);
            l_Site.Click("__msg|Ok");
            Assert.Equal("The account service was saved.", l_Site.MessageBox);
            l_Site.OpenService("manage", 4);
            Assert.Contains("Suspended from 02/01/2026 to 02/10/2026", l_Site.Text);
            l_Site.Click(l_Site.EventOf("lblModify"));
            // Reversing charges on a suspension with no credit leaves it unchanged, and the
            // reopened popup does not keep the box checked.
            l_Site.Click("btnOk", "cbReverseCharges", "on");
            Assert.Equal("The suspension from 02/01/2026 to 02/10/2026 is unchanged: there is no credit to reverse.", l_Site.MessageBox);
            l_Site.Click("__msg|Ok");
            l_Site.Click(l_Site.EventOf("lblModify"));
            Assert.DoesNotMatch("<input[^>]*cbReverseCharges[^>]*checked", l_Site.Html);
        }

        [Fact]
        public void AddsAndExpiresTradeWasteTypes()
        {
            Site l_Site = new Site();
            l_Site.OpenService("manage", 5);
            l_Site.Click(l_Site.EventOf("lblAddNewWasteType"));
            // Column 1 of the add popup holds the type code; two types are offered, and row 1 is
            // TSS.
            Assert.Equal(new[] { "FOGH", "TSS" }, l_Site.GridRows("gdTradeWasteTypes").Select(r => r[1]).ToArray());
            l_Site.Click("btnOk", "gdTradeWasteTypes$sel", "1");
            Assert.Contains("TSS - Total suspended solids", l_Site.Text);

            // Expiring asks for confirmation, and after Yes the BOD type no longer shows, even
            // before the save.
            l_Site.Click(l_Site.EventOf("lblExpire4"));
            Assert.Equal("Expire this trade waste type?", l_Site.MessageBox);
            l_Site.Click("__msg|Yes");
            Assert.DoesNotContain("BOD - Biochemical oxygen demand", l_Site.Text);
            l_Site.Click("btnSave");
            Answer(l_Site, "Yes");

            // After reopening, the added TSS and the existing FOG remain, and BOD stays expired.
            l_Site.OpenService("manage", 5);
            Assert.Contains("TSS - Total suspended solids", l_Site.Text);
            Assert.Contains("FOG - Fats, oils and grease", l_Site.Text);
            Assert.DoesNotContain("BOD - Biochemical oxygen demand", l_Site.Text);
        }
    }
}
