/*
 * Looks up one company setting by its Type string and always returns a CompanyConfig, never null.
 */
using System.Linq;
using GalbeRio.Common.Models;

namespace GalbeRio.UtilityClass
{
    public static class CompanyConfigUtility
    {
        /// <summary>
        /// When there are no configs, or no entry has a matching Type, a new config is returned
        /// with the requested Type and an empty Value. When several entries match, the first one
        /// wins.
        /// </summary>
        public static CompanyConfig GetValue(CompanyConfigs companyConfigs, string type)
        {
            if (companyConfigs is null)
            {
                return new CompanyConfig { Type = type, Value = string.Empty };
            }

            var companyConfig = companyConfigs.Data.FirstOrDefault(r => r.Type == type);
            if (companyConfig is null)
                {
                    companyConfig = new CompanyConfig();
                    companyConfig.Type = type;
                    companyConfig.Value = string.Empty;
                }
            return companyConfig;
        }
    }

}
