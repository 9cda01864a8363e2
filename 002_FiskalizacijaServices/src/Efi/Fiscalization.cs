/*
 * Turns invoice, cash deposit and register models into requests of the tax service, signs them
 * with the company certificate, posts them and reads the reply. Zahtjev, El and A build a fresh
 * XmlDocument in the schema namespace, with every value as an attribute. Potpisi signs its
 * Id=Request element and wraps it in a SOAP envelope, Posalji posts it, and ParseResponse returns
 * a response object or throws. An invoice needs its IIC before the request is built, since IIC and
 * IICSignature sit inside the signed element. SERVICE_URL_PRODUCTION is static state read on every
 * send without a setup.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace Fiskalizacija.Efi
{
    /// <summary>
    /// Builds, signs and sends the messages of the tax service (EFI) and reads its replies.
    /// </summary>
    public static class Fiscalization
    {
        /// <summary>
        /// Every element is created in this namespace, while replies are searched by local name
        /// only, whatever their namespace.
        /// </summary>
        public const string NS = "https://efi.tax.gov.me/fs/schema";
        public const string NS_SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// These three actions go out quoted in the SOAPAction header.
        /// </summary>
        public const string ACTION_INVOICE = "https://efi.tax.gov.me/fs/RegisterInvoice";
        public const string ACTION_DEPOSIT = "https://efi.tax.gov.me/fs/RegisterCashDeposit";
        public const string ACTION_TCR = "https://efi.tax.gov.me/fs/RegisterTCR";
        /// <summary>
        /// Used when no setup is given and demo is true.
        /// </summary>
        public const string SERVICE_URL_TEST = "https://efitest.tax.gov.me/fs-v1";
        public const string QR_URL_PRODUCTION = "https://mapr.tax.gov.me/ic/#/verify";
        public const string QR_URL_TEST = "https://efitest.tax.gov.me/ic/#/verify";

        public static bool Demo;
        /// <summary>
        /// Static and not const, so it can be changed at run time; Posalji reads it when no setup
        /// is given and demo is false.
        /// </summary>
        public static string SERVICE_URL_PRODUCTION = "https://efi.tax.gov.me/fs-v1";

        /// <summary>
        /// A blank IIC is generated first. A preset IIC and IICSignature are sent unchanged, so
        /// sending the same invoice object again keeps its IIC. The request UUID is new on each
        /// call.
        /// </summary>
        public static async Task<RegisterInvoiceResponse> SendInvoiceAsync(InvoiceType invoice, X509Certificate2 cert, Action<FiscalizationServicePortTypeClient> setup, SubseqDelivTypeSType? subseqDelivType, bool demo)
        {
            if (string.IsNullOrWhiteSpace(invoice.IIC)) GenerateZki(invoice, cert);
            var odgovor = await Posalji(setup, demo, ACTION_INVOICE, InvoiceSignedString(invoice, cert, null, subseqDelivType));
            return ParseResponse<RegisterInvoiceResponse>(odgovor);
        }

        /// <summary>
        /// Deposits have no IIC. A subsequent-delivery type of S is not resolved here and Zahtjev
        /// leaves S out, so such a deposit goes as an ordinary delivery.
        /// </summary>
        public static async Task<RegisterCashDepositResponse> RegisterCasheDepositAsync(CashDepositType deposit, X509Certificate2 cert, Action<FiscalizationServicePortTypeClient> setup, SubseqDelivTypeSType? subseqDelivType, bool demo)
        {
            var odgovor = await Posalji(setup, demo, ACTION_DEPOSIT, DepositSignedString(deposit, cert, null, subseqDelivType));
            return ParseResponse<RegisterCashDepositResponse>(odgovor);
        }

        public static async Task<RegisterTCRResponse> RegisterEnuAsync(TCRType tcr, X509Certificate2 cert, Action<FiscalizationServicePortTypeClient> setup, bool demo)
        {
            // No request UUID or delivery type is passed: Zahtjev makes a new UUID, and
            // SendDateTime is the current local time cut to the second.
            var zahtjev = Zahtjev("RegisterTCRRequest", null, null, DateTime.Now);
            var t = El(zahtjev, "TCR");
            A(t, "IssuerTIN", tcr.IssuerTIN);
            A(t, "BusinUnitCode", tcr.BusinUnitCode);
            A(t, "TCRIntID", tcr.TCRIntID);
            A(t, "SoftCode", tcr.SoftCode);
            A(t, "MaintainerCode", tcr.MaintainerCode);
            if (tcr.ValidFromSpecified) A(t, "ValidFrom", tcr.ValidFrom.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            if (tcr.ValidToSpecified) A(t, "ValidTo", tcr.ValidTo.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // Type goes out by member name, REGULAR or VENDING, and only when TypeSpecified is
            // true.
            if (tcr.TypeSpecified) A(t, "Type", tcr.Type.ToString());
            var odgovor = await Posalji(setup, demo, ACTION_TCR, Potpisi(zahtjev, cert));
            return ParseResponse<RegisterTCRResponse>(odgovor);
        }

        /// <summary>
        /// Sets the IIC and its signature from the seller's TIN, the issue time, the ordinal
        /// number, the unit, register and software codes and the total.
        /// </summary>
        public static void GenerateZki(InvoiceType invoice, X509Certificate2 cert)
        {
            // The text is signed with RSA-SHA256 and PKCS#1 padding. A null Seller leaves the
            // first field empty, because string.Join writes null as empty.
            var potpis = Potpis(cert, IkofTekst(invoice.Seller?.IDNum, invoice.IssueDateTime, invoice.InvOrdNum.ToString(CultureInfo.InvariantCulture),
                invoice.BusinUnitCode, invoice.TCRCode, invoice.SoftCode, invoice.TotPrice));
            // IICSignature is the signature itself in uppercase hex, 512 characters for a 2048-bit
            // key.
            invoice.IICSignature = Hex(potpis);
            // The IIC is the MD5 of the signature bytes, not of the text, in uppercase hex, so it
            // is always 32 characters.
            invoice.IIC = Hex(MD5.HashData(potpis));
        }

        public static string GenerateIkof(X509Certificate2 cert, string issuerTin, DateTime issueDateTime, string invOrdNum, string businUnitCode, string tcrCode, string softCode, decimal totPrice)
        {
            // Gives the same IIC as GenerateZki only when invOrdNum is formatted the same way:
            // invariant digits with no padding.
            return Hex(MD5.HashData(Potpis(cert, IkofTekst(issuerTin, issueDateTime, invOrdNum, businUnitCode, tcrCode, softCode, totPrice))));
        }

        /// <summary>
        /// The text signed for the IIC: TIN|time|ordinal|unit|register|software|total.
        /// </summary>
        public static string IkofTekst(string issuerTin, DateTime issueDateTime, string invOrdNum, string businUnitCode, string tcrCode, string softCode, decimal totPrice)
        {
            // Example: TIN T, time 14:05:09 on a machine at +01:00, ordinal 7, unit U, register R,
            // software S and total 12.5 give T|…T14:05:09+01:00|7|U|R|S|12.50.
            return string.Join("|", issuerTin, Datum(issueDateTime), invOrdNum, businUnitCode, tcrCode, softCode, Iznos(totPrice));
        }

        /// <summary>
        /// Drops fractions of a second. zzz on a DateTime prints the local zone's offset at that
        /// time whatever the value's Kind, so only a local time is written with its true offset;
        /// LokalnoVreme turns a UTC time into local.
        /// </summary>
        public static string Datum(DateTime datum) => datum.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);

        /// <summary>
        /// Always two decimals with an invariant dot: 12.5 gives 12.50, -3 gives -3.00.
        /// </summary>
        public static string Iznos(decimal iznos) => iznos.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>
        /// Rounds to four places with banker's rounding, then prints two to four decimals: 0.12345
        /// gives 0.1234, 0.12355 gives 0.1236, and 1.2 gives 1.20.
        /// </summary>
        private static string Iznos4(decimal iznos) => decimal.Round(iznos, 4).ToString("0.00##", CultureInfo.InvariantCulture);

        private static byte[] Potpis(X509Certificate2 cert, string tekst)
        {
            // A certificate without an RSA private key gives null here, and SignData then throws;
            // characters outside ASCII are signed as question marks.
            using (var rsa = cert.GetRSAPrivateKey())
                return rsa.SignData(Encoding.ASCII.GetBytes(tekst), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        private static string Hex(byte[] bytes) => Convert.ToHexString(bytes);

        /// <summary>
        /// The whole SOAP message of the invoice, signed with the company certificate.
        /// </summary>
        public static string InvoiceSignedString(InvoiceType invoice, X509Certificate2 cert, string requestUuid = null, SubseqDelivTypeSType? subseqDelivType = null)
        {
            // S becomes NOINTERNET only when the invoice is more than two minutes older than the
            // local clock. An invoice issued 3 minutes ago goes as NOINTERNET; one issued 90
            // seconds ago goes as an ordinary delivery.
            if (subseqDelivType == SubseqDelivTypeSType.S)
                subseqDelivType = (DateTime.Now - invoice.IssueDateTime).TotalMinutes > 2 ? SubseqDelivTypeSType.NOINTERNET : (SubseqDelivTypeSType?)null;
            // A null requestUuid gets a fresh GUID, so only a UUID the caller passes is repeated
            // across sends.
            var zahtjev = Zahtjev("RegisterInvoiceRequest", requestUuid, subseqDelivType, DateTime.Now);
            var i = El(zahtjev, "Invoice");
            A(i, "InvType", invoice.InvType.ToString());
            A(i, "TypeOfInv", invoice.TypeOfInv.ToString());
            A(i, "IssueDateTime", Datum(invoice.IssueDateTime));
            A(i, "InvNum", invoice.InvNum);
            A(i, "InvOrdNum", invoice.InvOrdNum.ToString(CultureInfo.InvariantCulture));
            A(i, "TCRCode", invoice.TCRCode);
            A(i, "IsIssuerInVAT", XmlBool(invoice.IsIssuerInVAT));
            if (invoice.TaxFreeAmtSpecified) A(i, "TaxFreeAmt", Iznos(invoice.TaxFreeAmt));
            A(i, "TotPriceWoVAT", Iznos(invoice.TotPriceWoVAT));
            if (invoice.TotVATAmtSpecified) A(i, "TotVATAmt", Iznos(invoice.TotVATAmt));
            A(i, "TotPrice", Iznos(invoice.TotPrice));
            A(i, "OperatorCode", invoice.OperatorCode);
            A(i, "BusinUnitCode", invoice.BusinUnitCode);
            A(i, "SoftCode", invoice.SoftCode);
            // IIC and IICSignature are written as they stand; if they are still null they are left
            // out, because A skips null values.
            A(i, "IIC", invoice.IIC);
            A(i, "IICSignature", invoice.IICSignature);
            A(i, "IsReverseCharge", XmlBool(invoice.IsReverseCharge));
            if (invoice.PayDeadlineSpecified) A(i, "PayDeadline", invoice.PayDeadline.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            A(i, "TaxPeriod", invoice.TaxPeriod);
            A(i, "Note", invoice.Note);
            if (invoice.CorrectiveInv != null)
            {
                var c = El(i, "CorrectiveInv");
                A(c, "IICRef", invoice.CorrectiveInv.IICRef);
                A(c, "IssueDateTime", Datum(invoice.CorrectiveInv.IssueDateTime));
                A(c, "Type", invoice.CorrectiveInv.Type.ToString());
            }
            // PayMethods is created for every invoice, empty when there are none; each entry's
            // amount has two decimals.
            var placanja = El(i, "PayMethods");
            foreach (var p in invoice.PayMethods ?? new PayMethodType[0])
            {
                var e = El(placanja, "PayMethod");
                // The one enum name rewritten on the way out; all others go as their member names.
                A(e, "Type", p.Type == PaymentMethodTypeSType.OTHERCASH ? "OTHER-CASH" : p.Type.ToString());
                A(e, "Amt", Iznos(p.Amt));
            }
            if (invoice.Seller != null)
            {
                var s = El(i, "Seller");
                A(s, "IDType", invoice.Seller.IDType.ToString());
                A(s, "IDNum", invoice.Seller.IDNum);
                A(s, "Name", invoice.Seller.Name);
                A(s, "Address", invoice.Seller.Address);
                A(s, "Town", invoice.Seller.Town);
            }
            if (invoice.Buyer != null)
            {
                var b = El(i, "Buyer");
                A(b, "IDType", invoice.Buyer.IDType.ToString());
                A(b, "IDNum", invoice.Buyer.IDNum);
                A(b, "Name", invoice.Buyer.Name);
                A(b, "Address", invoice.Buyer.Address);
                A(b, "Town", invoice.Buyer.Town);
                if (invoice.Buyer.CountrySpecified) A(b, "Country", invoice.Buyer.Country.ToString());
                A(b, "TIC", invoice.Buyer.TIC);
            }
            // Optional lists are written only when they have entries, so an empty array and null
            // send the same XML.
            if (invoice.Items != null && invoice.Items.Any())
            {
                var stavke = El(i, "Items");
                foreach (var s in invoice.Items)
                {
                    var e = El(stavke, "I");
                    A(e, "N", s.N);
                    A(e, "C", s.C);
                    A(e, "U", s.U);
                    // Quantity keeps up to three decimals and drops trailing zeros: 1.23456 gives
                    // 1.235, and 3 gives 3.
                    A(e, "Q", s.Q.ToString("0.###", CultureInfo.InvariantCulture));
                    A(e, "UPB", Iznos4(s.UPB));
                    A(e, "UPA", Iznos4(s.UPA));
                    if (s.RSpecified) A(e, "R", Iznos4(s.R));
                    if (s.RRSpecified) A(e, "RR", XmlBool(s.RR));
                    A(e, "PB", Iznos4(s.PB));
                    if (s.VRSpecified) A(e, "VR", Iznos4(s.VR));
                    if (s.VASpecified) A(e, "VA", Iznos4(s.VA));
                    if (s.INSpecified) A(e, "IN", XmlBool(s.IN));
                    A(e, "PA", Iznos4(s.PA));
                    if (s.EXSpecified) A(e, "EX", s.EX.ToString());
                }
            }
            if (invoice.SameTaxes != null && invoice.SameTaxes.Any())
            {
                var porezi = El(i, "SameTaxes");
                foreach (var s in invoice.SameTaxes)
                {
                    var e = El(porezi, "SameTax");
                    A(e, "NumOfItems", s.NumOfItems.ToString(CultureInfo.InvariantCulture));
                    A(e, "PriceBefVAT", Iznos4(s.PriceBefVAT));
                    // The rate goes with two decimals, the sums with four.
                    if (s.VATRateSpecified) A(e, "VATRate", Iznos(s.VATRate));
                    if (s.ExemptFromVATSpecified) A(e, "ExemptFromVAT", s.ExemptFromVAT.ToString());
                    if (s.VATAmtSpecified) A(e, "VATAmt", Iznos4(s.VATAmt));
                }
            }
            if (invoice.Approvals != null && invoice.Approvals.Any())
            {
                var odobrenja = El(i, "Approvals");
                foreach (var s in invoice.Approvals)
                {
                    var e = El(odobrenja, "Approval");
                    if (s.DiscountAmtSpecified) A(e, "DiscountAmt", Iznos(s.DiscountAmt));
                    if (s.ReturnAmtSpecified) A(e, "ReturnAmt", Iznos(s.ReturnAmt));
                    if (s.VATRateSpecified) A(e, "VATRate", Iznos(s.VATRate));
                    if (s.VATAmtSpecified) A(e, "VATAmt", Iznos(s.VATAmt));
                    A(e, "TotalAmt", Iznos(s.TotalAmt));
                }
            }
            if (invoice.IICRefs != null && invoice.IICRefs.Any())
            {
                var refs = El(i, "IICRefs");
                foreach (var s in invoice.IICRefs)
                {
                    var e = El(refs, "IICRef");
                    A(e, "IIC", s.IIC);
                    A(e, "IssueDateTime", Datum(s.IssueDateTime));
                    A(e, "Amount", Iznos(s.Amount));
                }
            }
            return Potpisi(zahtjev, cert);
        }

        public static string DepositSignedString(CashDepositType deposit, X509Certificate2 cert, string requestUuid = null, SubseqDelivTypeSType? subseqDelivType = null)
        {
            // S is passed through untouched and Zahtjev drops it, unlike InvoiceSignedString,
            // which resolves it first.
            var zahtjev = Zahtjev("RegisterCashDepositRequest", requestUuid, subseqDelivType, DateTime.Now);
            var d = El(zahtjev, "CashDeposit");
            A(d, "ChangeDateTime", Datum(deposit.ChangeDateTime));
            A(d, "Operation", deposit.Operation.ToString());
            A(d, "CashAmt", Iznos(deposit.CashAmt));
            A(d, "TCRCode", deposit.TCRCode);
            A(d, "IssuerTIN", deposit.IssuerTIN);
            return Potpisi(zahtjev, cert);
        }

        private static XmlElement Zahtjev(string naziv, string requestUuid, SubseqDelivTypeSType? subseqDelivType, DateTime vreme)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            var root = doc.CreateElement(naziv, NS);
            doc.AppendChild(root);
            // Id=Request is the target of the signature's #Request reference; SignedXml finds the
            // element by this attribute, so removing or renaming it breaks signing.
            A(root, "Id", "Request");
            A(root, "Version", "1");
            var h = El(root, "Header");
            A(h, "UUID", requestUuid ?? Guid.NewGuid().ToString());
            // Send time is cut to the second, in the same format as the issue time.
            A(h, "SendDateTime", Datum(vreme.FixDate()));
            // A null type or S writes no SubseqDelivType; any other type goes by member name, such
            // as NOINTERNET.
            if (subseqDelivType != null && subseqDelivType != SubseqDelivTypeSType.S) A(h, "SubseqDelivType", subseqDelivType.ToString());
            return root;
        }

        /// <summary>
        /// Enveloped XML signature of the request (reference #Request, exclusive c14n, RSA-SHA256,
        /// the certificate in KeyInfo), then the request is put into the SOAP envelope as it is.
        /// </summary>
        private static string Potpisi(XmlElement zahtjev, X509Certificate2 cert)
        {
            var doc = zahtjev.OwnerDocument;
            using (var rsa = cert.GetRSAPrivateKey())
            {
                var signed = new SignedXml(doc) { SigningKey = rsa };
                signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
                signed.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
                var reference = new Reference("#Request") { DigestMethod = SignedXml.XmlDsigSHA256Url };
                // The enveloped transform removes the Signature element from the digest, since it
                // is appended inside the very element it signs.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigExcC14NTransform());
                signed.AddReference(reference);
                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(cert));
                signed.KeyInfo = keyInfo;
                signed.ComputeSignature();
                // GetXml builds the Signature in another document, so it is imported before being
                // appended as the request's last child.
                zahtjev.AppendChild(doc.ImportNode(signed.GetXml(), true));
            }
            // The envelope is assembled as text around the request's OuterXml, with an empty
            // Header and no XML declaration.
            return $"<env:Envelope xmlns:env=\"{NS_SOAP}\"><env:Header/><env:Body>{zahtjev.OuterXml}</env:Body></env:Envelope>";
        }

        private static XmlElement El(XmlElement parent, string naziv)
        {
            // Each element takes the schema namespace and is appended in call order, so the XML
            // follows the order of the A and El calls.
            var e = parent.OwnerDocument.CreateElement(naziv, NS);
            parent.AppendChild(e);
            return e;
        }

        private static void A(XmlElement e, string naziv, string vrednost)
        {
            // Null values are left out; an empty string is still written as an empty attribute.
            if (vrednost != null) e.SetAttribute(naziv, vrednost);
        }

        private static string XmlBool(bool b) => b ? "true" : "false";

        /// <summary>
        /// Posts the message to the address the setup gives the client, with its send timeout.
        /// A failed connection is a CommunicationException, a timeout a TimeoutException.
        /// </summary>
        private static async Task<string> Posalji(Action<FiscalizationServicePortTypeClient> setup, bool demo, string action, string poruka)
        {
            // The generated client only supplies the address and binding; the message itself goes
            // through HttpClient, with the binding's SendTimeout as its timeout.
            var client = new FiscalizationServicePortTypeClient();
            // A setup, when given, decides the address, and demo is then ignored.
            if (setup != null) setup(client);
            else client.Endpoint.Address = new EndpointAddress(demo ? SERVICE_URL_TEST : SERVICE_URL_PRODUCTION);
            using (var http = new HttpClient { Timeout = client.Endpoint.Binding.SendTimeout })
            {
                var sadrzaj = new StringContent(poruka, Encoding.UTF8, "text/xml");
                sadrzaj.Headers.Add("SOAPAction", $"\"{action}\"");
                try
                {
                    // PostAsync does not throw on an error status, so a fault body returned with
                    // HTTP 500 still reaches ParseResponse.
                    var odgovor = await http.PostAsync(client.Endpoint.Address.Uri, sadrzaj);
                    return await odgovor.Content.ReadAsStringAsync();
                }
                catch (TaskCanceledException ex)
                {
                    // HttpClient reports its timeout as a cancelled task, which is turned here
                    // into a TimeoutException.
                    throw new TimeoutException(ex.Message, ex);
                }
                catch (HttpRequestException ex)
                {
                    throw new CommunicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Reads a reply of the service. A SOAP fault with a code in its detail is thrown as
        /// FaultException of FaultDetail, one without a code as FaultException.
        /// </summary>
        public static TResult ParseResponse<TResult>(string xml)
        {
            var doc = new XmlDocument();
            // Unreadable XML becomes a CommunicationException, the same type as a failed
            // connection.
            try { doc.LoadXml(xml); }
            catch (XmlException ex) { throw new CommunicationException("Neispravan odgovor servisa: " + ex.Message, ex); }
            var body = doc.GetElementsByTagName("Body", NS_SOAP).OfType<XmlElement>().FirstOrDefault();
            // The first element inside the SOAP Body is the answer; without a Body, the first
            // element of the root is taken.
            var odgovor = (body ?? doc.DocumentElement).ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (odgovor == null) throw new CommunicationException("Prazan odgovor servisa");

            // A fault is recognised by its local name alone, with or without the SOAP prefix.
            if (odgovor.LocalName == "Fault")
            {
                var razlog = Tekst(odgovor, "faultstring") ?? "Fault";
                // The first element named code anywhere in the fault decides the exception. A code
                // of 12 throws FaultException<FaultDetail> with Code 12; a missing or non-numeric
                // code throws a plain FaultException.
                if (int.TryParse(Tekst(odgovor, "code"), out int kod))
                {
                    throw new FaultException<FaultDetail>(new FaultDetail
                    {
                        Code = kod,
                        RequestUUID = Tekst(odgovor, "requestUUID"),
                        ResponseUUID = Tekst(odgovor, "responseUUID"),
                    }, razlog);
                }
                throw new FaultException(razlog);
            }

            var zaglavlje = odgovor.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.LocalName == "Header");
            var header = new ResponseHeaderType
            {
                UUID = zaglavlje?.GetAttribute("UUID"),
                RequestUUID = zaglavlje?.GetAttribute("RequestUUID"),
                SendDateTime = DateTime.TryParse(zaglavlje?.GetAttribute("SendDateTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var vreme) ? vreme.FixDate() : DateTime.Now.FixDate(),
            };
            object rezultat = null;
            // The response type is picked by TResult; string returns the answer element's raw XML.
            if (typeof(TResult) == typeof(RegisterInvoiceResponse))
                rezultat = new RegisterInvoiceResponse { Header = header, FIC = Tekst(odgovor, "FIC") };
            else if (typeof(TResult) == typeof(RegisterCashDepositResponse))
                rezultat = new RegisterCashDepositResponse { Header = header, FCDC = Tekst(odgovor, "FCDC") };
            else if (typeof(TResult) == typeof(RegisterTCRResponse))
                rezultat = new RegisterTCRResponse { Header = header, TCRCode = Tekst(odgovor, "TCRCode") };
            else if (typeof(TResult) == typeof(string))
                rezultat = odgovor.OuterXml;
            return (TResult)rezultat;
        }

        private static string Tekst(XmlElement e, string naziv) =>
            e.GetElementsByTagName("*").OfType<XmlElement>().FirstOrDefault(x => x.LocalName == naziv)?.InnerText;
    }
}
