// Stand-in for the tax authority's EFI fiscalization service (SOAP 1.1 over HTTP on 127.0.0.1:EfiPort).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace PosServers
{
    public static partial class Servers
    {
        const string EfiNs = "https://efi.tax.gov.me/fs/schema";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>Fault codes of the stand-in: 11 bad message, 12 bad signature, 13 bad IIC, 14 bad totals.</summary>
        public const int EfiBadMessage = 11, EfiBadSignature = 12, EfiBadIic = 13, EfiBadTotals = 14;

        /// <summary>When not 0, every request is refused with this code (e.g. 999, which the app treats as non-blocking).</summary>
        public static int EfiFaultCode;
        /// <summary>Milliseconds to wait before answering (to let the app time out).</summary>
        public static int EfiDelayMs;

        static HttpListener _efi;
        static ConcurrentDictionary<string, string> _ficByIic;

        static string EfiFile => Path.Combine(DataDir, "efi-fic.json");

        static partial void StartEfi()
        {
            if (_efi != null) return;
            Directory.CreateDirectory(DataDir);
            _ficByIic = File.Exists(EfiFile)
                ? new ConcurrentDictionary<string, string>(JsonSerializer.Deserialize<ConcurrentDictionary<string, string>>(File.ReadAllText(EfiFile)))
                : new ConcurrentDictionary<string, string>();
            _efi = new HttpListener();
            _efi.Prefixes.Add($"http://127.0.0.1:{EfiPort}/");
            _efi.Start();
            new Thread(() =>
            {
                while (_efi.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = _efi.GetContext(); } catch (Exception) { break; }
                    Task.Run(() => EfiServe(ctx));
                }
            }) { IsBackground = true, Name = "EFI" }.Start();
        }

        static void EfiServe(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            if (EfiDelayMs > 0) Thread.Sleep(EfiDelayMs);
            var (status, answer) = EfiAnswer(body);
            var bytes = Encoding.UTF8.GetBytes(answer);
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>HTTP status and SOAP text answering one request envelope.</summary>
        public static (int, string) EfiAnswer(string envelope)
        {
            string requestUuid = null;
            try
            {
                var doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml(envelope);
                var request = doc.GetElementsByTagName("Body", SoapNs).OfType<XmlElement>().FirstOrDefault()?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                if (request == null || request.NamespaceURI != EfiNs) return EfiFault(EfiBadMessage, "No request in the SOAP body", null);
                var header = Child(request, "Header");
                requestUuid = header?.GetAttribute("UUID");
                if (request.GetAttribute("Id") != "Request" || request.GetAttribute("Version") != "1")
                    return EfiFault(EfiBadMessage, "Id or Version of the request is wrong", requestUuid);
                if (!Guid.TryParse(requestUuid, out _) || !DateTimeOffset.TryParse(header.GetAttribute("SendDateTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                    return EfiFault(EfiBadMessage, "Header UUID or SendDateTime is wrong", requestUuid);
                var subseq = header.GetAttribute("SubseqDelivType");
                if (subseq != "" && !new[] { "NOINTERNET", "BOUNDBOOK", "SERVICE", "TECHNICALERROR", "BUSINESSNEEDS" }.Contains(subseq))
                    return EfiFault(EfiBadMessage, "Unknown SubseqDelivType " + subseq, requestUuid);

                var cert = EfiCheckSignature(request);
                if (cert == null) return EfiFault(EfiBadSignature, "The XML signature is not valid", requestUuid);
                if (EfiFaultCode != 0) return EfiFault(EfiFaultCode, "The service cannot take the request now", requestUuid);

                switch (request.LocalName)
                {
                    case "RegisterInvoiceRequest":
                        {
                            var inv = Child(request, "Invoice");
                            if (inv == null) return EfiFault(EfiBadMessage, "No Invoice", requestUuid);
                            var error = EfiCheckInvoice(inv, cert);
                            if (error != null) return EfiFault(error.Value.Item1, error.Value.Item2, requestUuid);
                            var fic = _ficByIic.GetOrAdd(inv.GetAttribute("IIC"), _ => Guid.NewGuid().ToString());
                            lock (_ficByIic) File.WriteAllText(EfiFile, JsonSerializer.Serialize(_ficByIic));
                            return EfiReply("RegisterInvoiceResponse", requestUuid, "FIC", fic);
                        }
                    case "RegisterCashDepositRequest":
                        {
                            var dep = Child(request, "CashDeposit");
                            if (dep == null || !new[] { "INITIAL", "WITHDRAW" }.Contains(dep.GetAttribute("Operation")))
                                return EfiFault(EfiBadMessage, "CashDeposit or its Operation is wrong", requestUuid);
                            if (!decimal.TryParse(dep.GetAttribute("CashAmt"), NumberStyles.Number, CultureInfo.InvariantCulture, out var amt) || amt < 0)
                                return EfiFault(EfiBadTotals, "CashAmt must be a non-negative amount", requestUuid);
                            return EfiReply("RegisterCashDepositResponse", requestUuid, "FCDC", Guid.NewGuid().ToString());
                        }
                    case "RegisterTCRRequest":
                        {
                            var tcr = Child(request, "TCR");
                            if (tcr == null) return EfiFault(EfiBadMessage, "No TCR", requestUuid);
                            return EfiReply("RegisterTCRResponse", requestUuid, "TCRCode", EfiTcrCode(tcr.GetAttribute("IssuerTIN") + "|" + tcr.GetAttribute("BusinUnitCode") + "|" + tcr.GetAttribute("TCRIntID")));
                        }
                }
                return EfiFault(EfiBadMessage, "Unknown request " + request.LocalName, requestUuid);
            }
            catch (Exception ex)
            {
                return EfiFault(EfiBadMessage, ex.Message, requestUuid);
            }
        }

        /// <summary>The signing certificate when the enveloped signature over #Request holds, else null.</summary>
        static X509Certificate2 EfiCheckSignature(XmlElement request)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(request.OuterXml);
            var signature = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
            if (signature == null) return null;
            var signed = new SignedXml(doc);
            signed.LoadXml(signature);
            if (signed.SignedInfo.References.Count != 1 || ((Reference)signed.SignedInfo.References[0]).Uri != "#Request") return null;
            var cert = signed.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(x => x.Certificates.OfType<X509Certificate2>()).FirstOrDefault();
            // Only the signature is checked here, not the certificate's chain or trust, so the
            // seed's self-signed company certificates pass; the tax authority's service accepts
            // only certificates issued by a certification authority it recognizes.
            return cert != null && signed.CheckSignature(cert, true) ? cert : null;
        }

        static (int, string)? EfiCheckInvoice(XmlElement inv, X509Certificate2 cert)
        {
            string A(XmlElement e, string name) => e.GetAttribute(name);
            decimal D(XmlElement e, string name) => decimal.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture);

            var seller = Child(inv, "Seller");
            var text = string.Join("|", seller?.GetAttribute("IDNum"), A(inv, "IssueDateTime"), A(inv, "InvOrdNum"), A(inv, "BusinUnitCode"),
                A(inv, "TCRCode"), A(inv, "SoftCode"), A(inv, "TotPrice"));
            if (!Regex.IsMatch(A(inv, "IICSignature"), "^[0-9A-Fa-f]{512}$") || !Regex.IsMatch(A(inv, "IIC"), "^[0-9A-Fa-f]{32}$"))
                return (EfiBadIic, "IIC or IICSignature is not hex of the right length");
            var sig = Convert.FromHexString(A(inv, "IICSignature"));
            using (var rsa = cert.GetRSAPublicKey())
                if (!rsa.VerifyData(Encoding.ASCII.GetBytes(text), sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                    return (EfiBadIic, "IICSignature does not sign " + text);
            if (!string.Equals(Convert.ToHexString(MD5.HashData(sig)), A(inv, "IIC"), StringComparison.OrdinalIgnoreCase))
                return (EfiBadIic, "IIC is not the MD5 of IICSignature");

            var total = D(inv, "TotPrice");
            if (A(inv, "TotVATAmt") != "" && D(inv, "TotPriceWoVAT") + D(inv, "TotVATAmt") != total)
                return (EfiBadTotals, "TotPrice is not TotPriceWoVAT + TotVATAmt");
            var payments = Child(inv, "PayMethods")?.ChildNodes.OfType<XmlElement>().Sum(x => D(x, "Amt")) ?? 0;
            if (payments != total) return (EfiBadTotals, $"Payments {payments} differ from TotPrice {total}");
            return null;
        }

        static string EfiTcrCode(string key)
        {
            var h = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            char L(int i) => (char)('a' + h[i] % 26);
            string N(int i) => ((h[i] << 8 | h[i + 1]) % 1000).ToString("000");
            return $"{L(0)}{L(1)}{N(2)}{L(4)}{L(5)}{N(6)}";
        }

        static XmlElement Child(XmlElement e, string name) => e?.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.LocalName == name);

        static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);

        static (int, string) EfiReply(string name, string requestUuid, string codeName, string code)
        {
            return (200, $"<env:Envelope xmlns:env=\"{SoapNs}\"><env:Header/><env:Body><{name} xmlns=\"{EfiNs}\" Id=\"Response\" Version=\"1\">" +
                $"<Header UUID=\"{Guid.NewGuid()}\" RequestUUID=\"{requestUuid}\" SendDateTime=\"{Now()}\"/><{codeName}>{code}</{codeName}></{name}></env:Body></env:Envelope>");
        }

        static (int, string) EfiFault(int code, string message, string requestUuid)
        {
            Console.WriteLine($"EFI fault {code}: {message}");
            return (500, $"<env:Envelope xmlns:env=\"{SoapNs}\"><env:Body><env:Fault><faultcode>env:Server</faultcode><faultstring>{SecurityElement(message)}</faultstring>" +
                $"<detail><code>{code}</code><requestUUID>{requestUuid}</requestUUID><responseUUID>{Guid.NewGuid()}</responseUUID></detail></env:Fault></env:Body></env:Envelope>");
        }

        static string SecurityElement(string s) => System.Security.SecurityElement.Escape(s);
    }
}
