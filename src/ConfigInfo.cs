/*
 * Extends SYSTEMINFOInfo with a company code, an app key and two flags. The flags default to
 * false.
 */
namespace lorlatro.AutoManager
{
   public class ConfigInfo : SYSTEMINFOInfo
    {
        public string companyCode;

        public string appKey;

        public bool isConfigCenter;

        public bool isSaasVersion;

        public ConfigInfo()
        {
        }
    }
}
