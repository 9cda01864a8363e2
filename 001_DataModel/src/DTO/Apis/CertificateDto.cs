/*
 * Certificate record with a thumbprint, file contents as Base64 text, file name, password, a Stamp
 * flag, Pib and name.
 */
using DataModel.Enums;
using System;

namespace DataModel.DTO.Apis
{
    public class CertificateDto
    {
        public string Id { get; set; }
        public string Thumbprint { get; set; }
        public string Base64 { get; set; }
        public string FileName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Nullable, so code that reads it must handle a certificate with no ValidTo value.
        /// </summary>
        public DateTime? ValidTo { get; set; }
        public bool Stamp { get; set; }
        public string Pib { get; set; }
        public string Name { get; set; }
    }
}
