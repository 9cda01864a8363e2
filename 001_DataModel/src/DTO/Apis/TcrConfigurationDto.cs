/*
 * Bundles store settings, the operator list and a certificate into one configuration payload.
 */
using System.Collections.Generic;

namespace DataModel.DTO.Apis
{
    public class TcrConfigurationDto
    {
        public StoreSettingDto StoreSetting { get; set; }

        public IEnumerable<OperaterSyncDto> Operaters { get; set; }

        public CertificateDto Certificate { get; set; }
    }
}
