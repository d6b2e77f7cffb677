// Stand-in for the maker's platform SDK CyBfplatSdk: the Nacos service list and instance list,
// read from the Nacos naming API at the address of the appSetting NacosServerAddr.
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CyBfplatSdk
{
    public class ServiceModel
    {
        public string host { get; set; }
        public string port { get; set; }
    }

    public class ServiceUtils
    {
        private static JObject Get(string path)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return JObject.Parse(client.DownloadString(ConfigurationManager.AppSettings["NacosServerAddr"] + path));
            }
        }

        public static bool GetServiceList(int pageSize, int pageNo, out List<string> services)
        {
            services = Get("/v1/ns/service/list?pageNo=" + pageNo + "&pageSize=" + pageSize)["doms"].Select(d => (string)d).ToList();
            return true;
        }

        public static bool GetInstanceList(string serviceName, out List<ServiceModel> instances)
        {
            instances = Get("/v1/ns/instance/list?serviceName=" + WebUtility.UrlEncode(serviceName))["hosts"]
                .Select(h => new ServiceModel { host = (string)h["ip"], port = (string)h["port"] }).ToList();
            return true;
        }
    }
}
