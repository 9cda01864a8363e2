// Stand-in for the app's backend: the data its first start holds (subscriptions, users, stores, registers, articles).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DataModel;
using DataModel.DTO.Apis;
using Fiskalizacija;
using Fiskalizacija.Models;
using MiniPOS.Models;

namespace PosServers
{
    public static partial class Servers
    {
        /// <summary>The non-demo subscription of the seed, its PIB, and the users of both subscriptions.</summary>
        public const string SeedTenant = "Prodavnica", SeedPib = "03123456", SeedBusinessUnit = "pr123ab456",
            SeedDemoUser = "demo-user", SeedDemoPassword = "<password>", SeedUser = "admin", SeedPassword = "Admin123!";

        static BackendData BackendSeed()
        {
            var bd = new BackendData { Key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)) };
            var demo = Tenant.DemoTenant();
            SeedTenantData(bd, demo.Id, demo.Name, demo.Pib, "wq129pk864", true, SeedDemoUser, SeedDemoPassword, "Demo d.o.o.");
            SeedTenantData(bd, "3a0f6c52-8d1e-4b7a-9c21-5e8f0d4b7a13", SeedTenant, SeedPib, SeedBusinessUnit, false, SeedUser, SeedPassword, "Prodavnica d.o.o.");
            return bd;
        }

        static void SeedTenantData(BackendData bd, string tenantId, string name, string pib, string bu, bool demo, string userName, string password, string company)
        {
            var now = DateTime.Now;
            bd.Tenants.Add(new BTenant { Id = tenantId, Name = name, IsActive = true });
            var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            bd.Users.Add(new BUser
            {
                Id = Guid.NewGuid().ToString(), TenantId = tenantId, UserName = userName, Salt = salt, PasswordHash = HashPassword(password, salt),
                Email = userName + "@" + name.ToLowerInvariant() + ".example", FullName = "Administrator " + name, Phone = "+38267000000", Roles = new[] { "admin" },
            });
            bd.Companies.Add(new BCompany
            {
                TenantId = tenantId,
                Store = new StoreSettings
                {
                    TaxNumber = pib, BusinessUnitCode = bu, CompanyName = company, CompanyAddress = "Njegoševa 1", CompanyTown = "Podgorica",
                    StoreName = name + " 1", StoreAddress = "Njegoševa 1, Podgorica", StoreOwner = company, Email = "info@" + name.ToLowerInvariant() + ".example",
                    Mobile = "+38267000000", Demo = demo, IsNotVatPayer = false, VAT = 21,
                },
                Certificate = CompanyCertificate(pib, company),
            });
            var operaterCode = TcrCodeNew();
            bd.Registers.Add(new FiscalSettings(bu, operaterCode, TcrCodeNew(), pib)
            {
                Kasa = "K01", Description = "KasaK01", DepositDefault = 50, Demo = demo, IsNotVatPayer = false, ValidFrom = now,
                SoftwareCode = demo ? FiskalKonstante.SoftwareCodeDemo : FiskalKonstante.SoftwareCode,
                SoftwareMaintCode = demo ? "wy085lo675" : "un738lh817", SoftwarePrCode = demo ? "fr484gm278" : "bi346vu521",
            });

            var sync = new BSync();
            bd.Sync[tenantId] = sync;
            T Row<T>(Dictionary<string, BRow<T>> rows, T dto) where T : AuditableEntity
            {
                dto.Id = Guid.NewGuid().ToString();
                dto.CreatedDate = dto.UpdatedDate = now;
                rows[dto.Id] = new BRow<T> { Data = dto, Stamp = now };
                return dto;
            }
            Row(sync.Operaters, new OperaterDto { OperaterCode = operaterCode, Name = "Kasir 1", InternalCode = "1", Password = "1234", Demo = demo });
            var pdv21 = Row(sync.Taxes, new TaxDto { Name = "PDV 21%", Description = "Opšta stopa", TaxRate = 21, Tarifa = "A" });
            var pdv7 = Row(sync.Taxes, new TaxDto { Name = "PDV 7%", Description = "Snižena stopa", TaxRate = 7, Tarifa = "B" });
            Row(sync.Taxes, new TaxDto { Name = "PDV 0%", Description = "Nulta stopa", TaxRate = 0, Tarifa = "C" });
            var kom = Row(sync.Units, new UnitDto { Name = "kom", Description = "komad" });
            var kg = Row(sync.Units, new UnitDto { Name = "kg", Description = "kilogram" });
            var pica = Row(sync.Categories, new CategoryDto { Name = "Pića", Description = "Pića" });
            var hrana = Row(sync.Categories, new CategoryDto { Name = "Hrana", Description = "Hrana" });
            Row(sync.Products, new ProductDto { Code = "3890000100018", Name = "Voda 0,5l", Price = 1.00m, PurchasePrice = 0.40m, TaxRate = 21, TaxId = pdv21.Id, UnitId = kom.Id, CategoryId = pica.Id });
            Row(sync.Products, new ProductDto { Code = "3890000100025", Name = "Kafa", Price = 1.50m, PurchasePrice = 0.50m, TaxRate = 21, TaxId = pdv21.Id, UnitId = kom.Id, CategoryId = pica.Id });
            Row(sync.Products, new ProductDto { Code = "3890000200015", Name = "Hljeb", Price = 0.80m, PurchasePrice = 0.50m, TaxRate = 7, TaxId = pdv7.Id, UnitId = kom.Id, CategoryId = hrana.Id });
            Row(sync.Products, new ProductDto { Code = "3890000200022", Name = "Sir", Price = 9.00m, PurchasePrice = 6.00m, TaxRate = 7, TaxId = pdv7.Id, UnitId = kg.Id, CategoryId = hrana.Id });
            Row(sync.Customers, new CustomerDto { Name = "Kupac", Code = "K1", IsDefault = true, Town = "Podgorica" });
        }

        /// <summary>A self-signed 2048-bit company certificate as an exportable PKCS#12 with its password.</summary>
        static CertificateDto CompanyCertificate(string pib, string company)
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest($"CN={company}, O={company}, SERIALNUMBER={pib}, C=ME", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation, false));
                // This company certificate is self-signed, whereas real fiscal signing
                // certificates are issued by a certification authority.
                using (var cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(3)))
                {
                    var password = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
                    return new CertificateDto
                    {
                        Id = Guid.NewGuid().ToString(), Thumbprint = cert.Thumbprint, Base64 = Convert.ToBase64String(cert.Export(X509ContentType.Pfx, password)),
                        FileName = pib + ".pfx", Password = password, ValidTo = cert.NotAfter, Stamp = false, Pib = pib, Name = cert.Subject,
                    };
                }
            }
        }
    }
}
