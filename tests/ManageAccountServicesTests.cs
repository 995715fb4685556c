/*
 * Checks how the account service page opens and moves. It covers each kind of service with its own
 * sections, loading a definition for a new service from the services popup, and the duplicate
 * services prompt for a per position template. It also covers next and previous across an
 * account's services, and deletion that is either refused or done. Tests read the page through
 * Site's Title, Value, Text, Legends and GridRows, so they depend on the markup those helpers
 * parse. The keys passed to Open and OpenService refer to accounts and services already present on
 * the running site.
 */
namespace Welririx.Billing.Tests
{
    using System.Linq;
    using Xunit;

    public class ManageAccountServicesTests
    {
        [Fact]
        public void OpensEachKindOfServiceWithItsSections()
        {
            Site l_Site = new Site();
            // Service 2 opens as metered water with two positions in order, an average consumption
            // line and a Delete button.
            l_Site.OpenService("manage", 2);
            Assert.Equal("Edit Account Service", l_Site.Title);
            Assert.Equal("WTR", l_Site.Value("ebService"));
            Assert.Equal("MeteredWater", l_Site.Value("ebServiceType"));
            Assert.Equal("25", l_Site.Value("ebServiceField1"));
            var l_Positions = l_Site.GridRows("gdAccountServicePosition");
            Assert.Equal(2, l_Positions.Count);
            Assert.Contains("W-1001", l_Positions[0]);
            Assert.Contains("W-1002", l_Positions[1]);
            Assert.Contains("Average annual consumption (monthly): 14", l_Site.Text);
            // The Delete button is looked for in the raw markup by its value.
            Assert.Contains("value=\"btnDelete\"", l_Site.Html);

            // Services 3, 7, 8 and 5 each open with the section for their kind: a suspension
            // range, quantity fields with a 0-4 range, garbage fields, or trade waste types with
            // an expire link and a maximum.
            l_Site.OpenService("manage", 3);
            Assert.Contains("Suspended from 01/01/2026 to 01/31/2026", l_Site.Text);
            l_Site.OpenService("manage", 7);
            Assert.Contains("QUANTITY FIELDS", l_Site.Legends);
            Assert.NotNull(l_Site.Value("ebQtyItemAtAddress2"));
            Assert.Contains("(0-4)", l_Site.Text);
            l_Site.OpenService("manage", 8);
            Assert.Contains("GARBAGE FIELDS", l_Site.Legends);
            Assert.Contains("Contents - General waste", l_Site.Text);
            l_Site.OpenService("manage", 5);
            Assert.Contains("FOG - Fats, oils and grease (03/01/2024) Expire", l_Site.Text);
            Assert.Equal("500", l_Site.Value("ebWasteMax"));
        }

        [Fact]
        public void LoadsADefinitionForANewServiceThroughThePopup()
        {
            Site l_Site = new Site();
            l_Site.Open("managenew", 3);
            Assert.Equal("Add Account Service", l_Site.Title);
            // A new service page opens without a Next button.
            Assert.DoesNotContain("value=\"btnNext\"", l_Site.Html);
            l_Site.Click(l_Site.EventOf("lblLoadOrEditService"));
            Assert.Equal("Services Defined at the Address", l_Site.Title);
            // The popup lists the definitions at the address in this order, and other tests pick
            // rows by it, with WTT at index 3.
            Assert.Equal(new[] { "WTR - Metered water", "QTY - Fire line units", "GRB - Garbage collection", "WTT - Water (per position template)" }, l_Site.GridRows("gdServices").Select(r => r[2]).ToArray());

            l_Site.Click("btnOk", "gdServices$sel", "0");
            Assert.Equal("WTR", l_Site.Value("ebService"));
            // Once a definition is loaded the link offers Edit, and the position grid holds a
            // single meter taken from the address.
            Assert.Contains(">Edit</button>", l_Site.Html);
            Assert.Contains("W-1100", l_Site.GridRows("gdAccountServicePosition").Single());
        }

        [Fact]
        public void ATemplateAtAnAddressAllowingDuplicatesAsksForOneServicePerPosition()
        {
            Site l_Site = new Site();
            l_Site.Open("managenew", 4);
            l_Site.Click(l_Site.EventOf("lblLoadOrEditService"));
            // Finds the WTT row by the code prefix in column 2 instead of a fixed index.
            int l_Row = l_Site.GridRows("gdServices").FindIndex(r => r[2].StartsWith("WTT"));
            l_Site.Click("btnOk", "gdServices$sel", l_Row.ToString());
            // Account 4's address allows duplicates, so loading the template asks whether to make
            // one service per position; Yes adds the duplicate note to the positions legend.
            Assert.Equal("The address allows duplicate services. Create an account service for each service position?", l_Site.MessageBox);
            l_Site.Click("__msg|Yes");
            Assert.Contains("SERVICE POSITIONS– Create duplicate account service for each service position", l_Site.Legends);
            Assert.Equal(2, l_Site.GridRows("gdAccountServicePosition").Count);

            l_Site.Click("btnSave", "ebStartDate", "12/01/2026");
            while (l_Site.MessageBox != null) l_Site.Click("__msg|Yes");
            l_Site.Open("sample", 4);
            // The two positions yield two WTT services, each holding exactly one position.
            var l_Services = l_Site.GridRows("gdAccountServices").Where(r => r[2] == "WTT").ToList();
            Assert.Equal(2, l_Services.Count);
            foreach (string[] l_Service in l_Services)
            {
                l_Site.OpenService("manage", int.Parse(l_Service[1]));
                Assert.Single(l_Site.GridRows("gdAccountServicePosition"));
            }
        }

        [Fact]
        public void NextAndPreviousWalkTheAccountsServices()
        {
            Site l_Site = new Site();
            // From service 2, Next reaches SWR; Next and then Previous returns to SWR, whose page
            // has no average consumption line.
            l_Site.OpenService("manageviewer", 2);
            Assert.Equal("WTR", l_Site.Value("ebService"));
            l_Site.Click("btnNext");
            Assert.Equal("SWR", l_Site.Value("ebService"));
            Assert.Contains("Suspended from", l_Site.Text);
            l_Site.Click("btnNext");
            l_Site.Click("btnPrevious");
            Assert.Equal("SWR", l_Site.Value("ebService"));
            Assert.DoesNotContain("Average annual consumption", l_Site.Text);
        }

        [Fact]
        public void DeleteIsRefusedWithActivityAndDoneWithout()
        {
            Site l_Site = new Site();
            // Service 3 has activity, so the delete is refused at once without a confirmation.
            l_Site.OpenService("manage", 3);
            l_Site.Click("btnDelete");
            Assert.Equal("The account service has activity, line items or rates and cannot be deleted.", l_Site.MessageBox);

            l_Site.Open("listing", 4);
            // Account 4 lists only service 10; deleting it asks, confirms, returns Refresh and
            // leaves the listing empty.
            Assert.Equal(new[] { "10" }, l_Site.GridRows("gdAccountServices").Select(r => r[1]).ToArray());
            l_Site.OpenService("manage", 10);
            l_Site.Click("btnDelete");
            Assert.Equal("Delete this account service?", l_Site.MessageBox);
            l_Site.Click("__msg|Yes");
            Assert.Equal("The account service was deleted.", l_Site.MessageBox);
            Assert.Contains("Returned: Refresh", l_Site.Html);
            l_Site.Open("listing", 4);
            Assert.Empty(l_Site.GridRows("gdAccountServices"));
        }
    }
}
