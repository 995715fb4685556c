// Sign-in stand-in: the access rights the module checks, as numbers of the rights listed in the
// web.config app setting "Welririx.UserRights".
namespace Welririx
{
    public enum UserAccess
    {
        AccountService_Maintenance = 10049,
    }
}

namespace Welririx.Security.Authorization
{
    public class FunctionsSecurity
    {
        public enum AccessControl
        {
            BillingDeleteService = 10051,
        }
    }
}
