/*
 * Declares the tax service's SOAP contract and a WCF client for it. Each operation sends and
 * receives a raw Message, so the caller builds and reads the XML itself. ReplyAction "*" accepts a
 * reply carrying any action.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace Fiskalizacija.Efi
{
    [ServiceContract(Namespace = "https://efi.tax.gov.me/fs", Name = "FiscalizationServicePortType")]
    public interface FiscalizationServicePortType
    {
        [OperationContract(Action = Fiscalization.ACTION_INVOICE, ReplyAction = "*")]
        Task<Message> registerInvoiceAsync(Message request);

        [OperationContract(Action = Fiscalization.ACTION_DEPOSIT, ReplyAction = "*")]
        Task<Message> registerCashDepositAsync(Message request);

        [OperationContract(Action = Fiscalization.ACTION_TCR, ReplyAction = "*")]
        Task<Message> registerTCRAsync(Message request);
    }

    /// <summary>
    /// Holds the address and the timeouts of the tax service; Fiscalization posts the signed
    /// messages to that address.
    /// </summary>
    public class FiscalizationServicePortTypeClient : ClientBase<FiscalizationServicePortType>
    {
        /// <summary>
        /// Transport security means the binding requires HTTPS, and the endpoint always starts at
        /// the production address.
        /// </summary>
        public FiscalizationServicePortTypeClient()
            : base(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress(Fiscalization.SERVICE_URL_PRODUCTION))
        {
        }
    }
}
