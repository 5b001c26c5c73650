/*
 * Data contract for the server's configuration JSON. The DataMember names map keys such as
 * tenantId, clientId and apiScope onto these properties for DataContractJsonSerializer.
 */
using System.Runtime.Serialization;

namespace WinClientLogin
{
    [DataContract]
    public class AadConfigs
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "tenantId")]
        public string TenantId { get; set; }

        [DataMember(Name = "clientId")]
        public string ClientId { get; set; }

        [DataMember(Name = "apiScope")]
        public string ApiScope { get; set; }

    }
}
