/*
 * User roles, with Unknown as the default 0.
 */
namespace GalbeRio.Helpers
{
    public enum RoleType
    {
        Unknown  = 0,
        Admin = 1,
        Manager = 2,
        Employee = 3,
        SuperAdmin = 4,
        /// <summary>
        /// From here members have no value: CompanyStaff is 5, rising by one to EmployeeManager at
        /// 10.
        /// </summary>
        CompanyStaff,
        Individual,
        Director,
        MasterManager,
        SiteManager,
        EmployeeManager
    }
}
