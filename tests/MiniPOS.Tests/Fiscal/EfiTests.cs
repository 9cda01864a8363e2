/*
 * Exercises the Fiskalizacija library against a local EFI server that PosServers.Servers starts on
 * a loopback port. It covers the IKOF text, signature and hash, sending invoices and how faults
 * are answered, resending a bill already confirmed, and picking the certificate per tax number and
 * kind. The static fields build one self-signed certificate and start the server once for the
 * class. Tests that call FiskalizujRacun point Fiscalization.SERVICE_URL_PRODUCTION at that server
 * and use Service(), whose settings and certificate match the Pib used by Bill().
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Fiskalizacija;
using Fiskalizacija.Data;
using Fiskalizacija.Efi;
using Fiskalizacija.Models;
using Fiskalizacija.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using PosServers;
using Xunit;

namespace MiniPOS.Tests.Fiscal
{
    public class EfiTests
    {
        const string Pib = "12345678";
        static readonly X509Certificate2 Cert = MakeCert();
        static readonly string Url = StartEfi();

        /// <summary>
        /// The subject carries the tax number as SERIALNUMBER. A PKCS#12 export and reload with
        /// Exportable gives a certificate whose private key can sign and can be exported again,
        /// which the certificate repositories below rely on.
        /// </summary>
        static X509Certificate2 MakeCert(string pib = Pib)
        {
            using var rsa = RSA.Create(2048);
            var req = new CertificateRequest("CN=Test d.o.o., SERIALNUMBER=" + pib + ", C=ME", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pkcs12, "pw"), "pw", X509KeyStorageFlags.Exportable);
        }

        static string StartEfi()
        {
            // Binding to port 0 lets the OS choose a free port. That port is read and released
            // before the server is told to use it, and the data folder gets a unique name per run.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Servers.EfiPort = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Servers.DataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "efi-" + Guid.NewGuid());
            // StartEfi is non-public, so it is invoked by reflection.
            typeof(Servers).GetMethod("StartEfi", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            return $"http://127.0.0.1:{Servers.EfiPort}/fs-v1";
        }

        /// <summary>
        /// TotPriceWoVAT is fixed at 81.83 and VAT is whatever is left of the total, so for 99.01
        /// the VAT is 17.18.
        /// </summary>
        static InvoiceType Invoice(decimal total) => new InvoiceType
        {
            InvType = InvoiceTSType.INVOICE, TypeOfInv = InvoiceSType.CASH, IssueDateTime = DateTime.Now.FixDate(),
            InvNum = "bb123bb123/9952/2019/cc123cc123", InvOrdNum = 9952, BusinUnitCode = "bb123bb123", TCRCode = "cc123cc123",
            SoftCode = "ss123ss123", OperatorCode = "oo123oo123", IsIssuerInVAT = true,
            TotPrice = total, TotPriceWoVAT = 81.83m, TotVATAmt = total - 81.83m, TotVATAmtSpecified = true,
            Seller = new SellerType { IDType = IDTypeSType.TIN, IDNum = Pib, Name = "Test d.o.o." },
            PayMethods = new[] { new PayMethodType { Type = PaymentMethodTypeSType.BANKNOTE, Amt = total } },
        };

        [Fact]
        public void Ikof_signs_the_bill_string_and_is_the_md5_of_the_signature()
        {
            var invoice = Invoice(99.01m);
            invoice.IssueDateTime = new DateTime(2019, 6, 12, 17, 5, 43, DateTimeKind.Local);
            var offset = TimeZoneInfo.Local.GetUtcOffset(invoice.IssueDateTime);
            // The expected IKOF input joins PIB, issue time with the machine's local UTC offset as
            // ±hh:mm, order number, unit, register, software code and total with '|'. The offset
            // is read from the local zone, so the expectation holds in any time zone.
            var text = $"12345678|2019-06-12T17:05:43{(offset < TimeSpan.Zero ? "-" : "+")}{offset:hh\\:mm}|9952|bb123bb123|cc123cc123|ss123ss123|99.01";

            Fiscalization.GenerateZki(invoice, Cert);

            Assert.Equal(text, Fiscalization.IkofTekst(Pib, invoice.IssueDateTime, "9952", "bb123bb123", "cc123cc123", "ss123ss123", 99.01m));
            var sig = Convert.FromHexString(invoice.IICSignature);
            // 512 hex characters are 256 bytes, the size of an RSA-2048 signature.
            Assert.Equal(512, invoice.IICSignature.Length);
            Assert.True(Cert.GetRSAPublicKey().VerifyData(Encoding.ASCII.GetBytes(text), sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            Assert.Equal(Convert.ToHexString(MD5.HashData(sig)), invoice.IIC);
            // PKCS#1 v1.5 signing is deterministic, so computing it again from the same fields
            // gives the same IIC.
            Assert.Equal(invoice.IIC, Fiscalization.GenerateIkof(Cert, Pib, invoice.IssueDateTime, "9952", "bb123bb123", "cc123cc123", "ss123ss123", 99.01m));
        }

        [Fact]
        public async Task The_stand_in_accepts_a_signed_invoice_and_refuses_a_wrong_iic()
        {
            Action<FiscalizationServicePortTypeClient> setup = c => c.Endpoint.Address = new EndpointAddress(Url);
            var invoice = Invoice(99.01m);
            var first = await Fiscalization.SendInvoiceAsync(invoice, Cert, setup, null, false);
            // Sending the identical invoice twice must yield the same FIC.
            var again = await Fiscalization.SendInvoiceAsync(invoice, Cert, setup, null, false);
            Assert.True(Guid.TryParse(first.FIC, out _));
            Assert.Equal(first.FIC, again.FIC);

            // The totals change but stay consistent with each other (98.01 − 81.83 = 16.18), and
            // the server is expected to answer with its EfiBadIic code.
            invoice.TotPrice = 98.01m;
            invoice.PayMethods[0].Amt = 98.01m;
            invoice.TotVATAmt = 16.18m;
            var fault = await Assert.ThrowsAsync<FaultException<FaultDetail>>(() => Fiscalization.SendInvoiceAsync(invoice, Cert, setup, null, false));
            Assert.Equal(Servers.EfiBadIic, fault.Detail.Code);
        }

        [Fact]
        public async Task Non_blocking_faults_keep_the_bill_offline_and_others_raise_an_error()
        {
            Fiscalization.SERVICE_URL_PRODUCTION = Url;
            try
            {
                // With fault code 999 forced on the server, the bill comes back offline and not
                // fiscalized, keeps the code, and already has its IKOF.
                Servers.EfiFaultCode = 999;
                var offline = await Service().FiskalizujRacun(Bill());
                Assert.True(offline.OffLine);
                Assert.False(offline.Fiskalized);
                Assert.Equal(999, offline.ErrorCode);
                Assert.NotNull(offline.Ikof);

                // The EfiBadMessage fault instead surfaces as a FiskalizacijaException with code
                // "11".
                Servers.EfiFaultCode = Servers.EfiBadMessage;
                var error = await Assert.ThrowsAsync<FiskalizacijaException>(() => Service().FiskalizujRacun(Bill()));
                Assert.Equal("11", error.Code);
            }
            finally
            {
                // Servers.EfiFaultCode is static, so it is reset to 0 even when an assert fails,
                // leaving later sends unaffected.
                Servers.EfiFaultCode = 0;
            }
        }

        [Fact]
        public async Task A_bill_already_confirmed_is_answered_with_its_jikr_and_stays_confirmed()
        {
            Fiscalization.SERVICE_URL_PRODUCTION = Url;
            // The repository is built without an order repository and holds the bills that GetBill
            // reads back below.
            var bills = new BillRepostitory(null);
            var issued = DateTime.Now.AddSeconds(-30).FixDate();
            // Same builds identical bills with the same time, order number 7 and lines, optionally
            // carrying the IKOF of an earlier send.
            BillDto Same(string ikof = null) { var bill = Bill(); bill.OrderDate = issued; bill.InvOrdNum = 7; bill.Ikof = ikof; return bill; }
            var first = await Service(bills).FiskalizujRacun(Same());
            Assert.False(string.IsNullOrEmpty(first.Jikr));

            // Resending with the known IKOF is answered as fiscalized and online, with the first
            // JIKR.
            var resent = await Service(bills).FiskalizujRacun(Same(first.Ikof));
            Assert.Equal((true, false, first.Jikr), (resent.Fiskalized, resent.OffLine, resent.Jikr));

            // Without an IKOF, the same data gives the same IKOF again, and the answer still
            // carries the first JIKR. The stored bill stays online with that JIKR.
            var copy = await Service(bills).FiskalizujRacun(Same());
            Assert.Equal((true, first.Ikof, first.Jikr), (copy.Fiskalized, copy.Ikof, copy.Jikr));
            var stored = bills.GetBill(first.Ikof);
            Assert.Equal((false, first.Jikr), (stored.IsOffLine, stored.Jikr));
        }

        [Fact]
        public async Task Each_company_and_certificate_kind_on_one_service_is_signed_with_its_own_certificate()
        {
            var settings = new FiscalSettingsRepository();
            var certificates = new CertificateRepository();
            var service = new FiskalizacijaService(NullLogger<FiskalizacijaService>.Instance, settings, certificates, null, null, null, Options.Create(new FiscalOptions()));
            // Two entries share tax number 87654321 and differ only in Stamp, each with its own
            // generated key, so their thumbprints differ.
            foreach (var (pib, stamp) in new[] { (Pib, true), ("87654321", true), ("87654321", false) })
            {
                var cert = pib == Pib ? Cert : MakeCert(pib);
                await settings.Add(new FiscalSettings("bb123bb123", "oo123oo123", "cc123cc123", pib));
                await certificates.Add(new Sertifikat { Pib = pib, Stamp = stamp, Password = "pw", Base64 = Convert.ToBase64String(cert.Export(X509ContentType.Pkcs12, "pw")) });
                // GetSettings must select by register, tax number and kind, and leave the matching
                // certificate in service.Certificate.
                await service.GetSettings("cc123cc123", pib, stamp);
                Assert.Equal(cert.Thumbprint, service.Certificate.Thumbprint);
            }
        }

        static FiskalizacijaService Service(IBillRepostitory bills = null)
        {
            var settings = new FiscalSettingsRepository();
            // Settings and certificate use the same Pib and codes as Bill(), with Demo set to
            // false; the tests that use this service set SERVICE_URL_PRODUCTION to the local
            // server, and the internet probe targets loopback.
            settings.Add(new FiscalSettings("bb123bb123", "oo123oo123", "cc123cc123", Pib) { SoftwareCode = "ss123ss123", Demo = false });
            var certificates = new CertificateRepository();
            certificates.Add(new Sertifikat { Pib = Pib, Stamp = true, Password = "pw", Base64 = Convert.ToBase64String(Cert.Export(X509ContentType.Pkcs12, "pw")) });
            return new FiskalizacijaService(NullLogger<FiskalizacijaService>.Instance, settings, certificates, bills, null, null,
                Options.Create(new FiscalOptions { InternetProbeAddress = "127.0.0.1" }));
        }

        /// <summary>
        /// One line of 12.10 at 21 % VAT is paid in full in banknotes, so lines and payment agree.
        /// </summary>
        static BillDto Bill() => new BillDto
        {
            Pib = Pib, TcrCode = "cc123cc123", CashInvoice = true, PriceWithVAT = true, OrderDate = DateTime.Now, TotalPrice = 12.10m,
            Seller = new SellerDto { Pib = Pib, Name = "Test d.o.o.", Address = "Njegoševa 1", Town = "Podgorica" },
            BillLines = { new BillLineDto { ProductName = "Kafa", Price = 12.10m, Quantity = 1, TaxRate = 21 } },
            BillPayments = { new BillPaymentDto { PaymentType = PaymentFiskMethodType.BANKNOTE, Amount = 12.10m } },
        };
    }
}
