/*
 * Settings bound from the BaseConfig section, all kept as raw strings, so values such as IsMaster
 * or SiblingServers arrive unparsed and any interpretation falls to the code that reads them.
 */
namespace Dashboard.Backend.BLL.DTO.Config
{
    public class BaseConfig
    {
        public string NextServer { get; set; }
        public string PrevCMSUrl { get; set; }
        public string SiblingServers { get; set; }
        public string IsMaster { get; set; }
        public string CMSType { get; set; }
        public string UploadPath { get; set; }
        public string UploadPathUsername { get; set; }
        public string UploadPathPassword { get; set; }
        public string PrevUI { get; set; }
        public string UiDomain { get; set; }
        public string MailTempPath { get; set; }
        public string BaseUrl { get; set; }
    }

    public class ProxyConfig
    {
    }
}
