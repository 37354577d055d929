using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.ServiceModel;
using System.Text;
using System.Xml;
using Zennetia.Tdc;

namespace ServiceReference
{
    /// <summary>
    /// Client of the Argos web service (CLS "DixService"): SOAP 1.1 envelopes posted over HTTP to
    /// AppSettings.ArgosWebServiceUrl. Each call returns the XML text the service answers with (the
    /// "return" element of the response); a SOAP fault is thrown as a FaultException whose Message
    /// is the service's fault text, and a failure to reach the service as the WebException.
    /// </summary>
    public class DixServiceClient
    {
        /// <summary>
        /// The namespace of the service's request and response elements.
        /// </summary>
        public const string TypesNamespace = "http://service.dataxmldistribution.argos.cls.fr/types";

        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string SoapDateFormat = "yyyy-MM-dd'T'HH:mm:ss";

        private readonly string address;

        /// <summary>
        /// A client of the service at AppSettings.ArgosWebServiceUrl.
        /// </summary>
        public DixServiceClient()
            : this(AppSettings.ArgosWebServiceUrl)
        {
        }

        public DixServiceClient(string address)
        {
            this.address = address;
        }

        /// <summary>
        /// The address the envelopes are posted to.
        /// </summary>
        public string Address
        {
            get { return this.address; }
        }

        /// <summary>
        /// The platforms of the account, by program: a "data" document of "program" elements
        /// (programNumber) holding "platform" elements (platformId).
        /// </summary>
        public string GetPlatformList(string username, string password)
        {
            return Call("getPlatformList", "platformListRequest",
                Element("username", username) + Element("password", password));
        }

        /// <summary>
        /// The data of a program received between the UTC times given, in the Argos XML shape
        /// (data/program/platform/satellitePass with its location and messages).
        /// </summary>
        public string GetXml(string username, string password, string programNumber, DateTime startDate, DateTime endDate)
        {
            return Call("getXml", "xmlRequest",
                Element("username", username) + Element("password", password) +
                Element("programNumber", programNumber) +
                "<typ:period>" +
                Element("startDate", startDate.ToString(SoapDateFormat, CultureInfo.InvariantCulture)) +
                Element("endDate", endDate.ToString(SoapDateFormat, CultureInfo.InvariantCulture)) +
                "</typ:period>" +
                Element("displayLocation", "true") + Element("displayDiagnostic", "true") +
                Element("displayMessage", "true") + Element("displayRawData", "true"));
        }

        /// <summary>
        /// One request element of the types namespace, its text escaped.
        /// </summary>
        private static string Element(string name, string text)
        {
            return "<typ:" + name + ">" + SecurityElement.Escape(text ?? string.Empty) + "</typ:" + name + ">";
        }

        /// <summary>
        /// Posts the request element in an envelope and returns the text of the "return" element
        /// of the answer.
        /// </summary>
        private string Call(string operation, string requestElement, string requestContent)
        {
            string envelope =
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"" + SoapNamespace + "\" xmlns:typ=\"" + TypesNamespace + "\">" +
                "<soap:Header/><soap:Body>" +
                "<typ:" + requestElement + ">" + requestContent + "</typ:" + requestElement + ">" +
                "</soap:Body></soap:Envelope>";
            byte[] body = Encoding.UTF8.GetBytes(envelope);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.address);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"" + operation + "\"");
            request.ContentLength = body.Length;
            request.Timeout = 120000;

            string answer;
            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    answer = ReadText(response);
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // A fault comes with an HTTP error status; its text replaces the HTTP error.
                string fault = FaultText(ReadText((HttpWebResponse)ex.Response));
                ex.Response.Close();
                if (fault == null)
                {
                    throw;
                }
                throw new FaultException(fault);
            }

            string faultText = FaultText(answer);
            if (faultText != null)
            {
                throw new FaultException(faultText);
            }
            XmlElement result = FindElement(Load(answer), "return");
            if (result == null)
            {
                throw new InvalidDataException("The Argos web service answered " + operation + " without a result.");
            }
            return result.InnerText;
        }

        private static string ReadText(HttpWebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static XmlDocument Load(string text)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(text);
            return document;
        }

        /// <summary>
        /// The text of the SOAP fault of an answer (faultstring, or the Reason text of SOAP 1.2),
        /// or null when the answer is no envelope holding a fault.
        /// </summary>
        private static string FaultText(string answer)
        {
            XmlDocument document;
            try
            {
                document = Load(answer);
            }
            catch (XmlException)
            {
                return null;
            }
            XmlElement fault = FindElement(document, "Fault");
            if (fault == null)
            {
                return null;
            }
            XmlElement text = FindElement(fault, "faultstring") ?? FindElement(fault, "Text");
            return (text != null ? text.InnerText : fault.InnerText).Trim();
        }

        /// <summary>
        /// The first element of the local name (any namespace) under the node, or null.
        /// </summary>
        private static XmlElement FindElement(XmlNode node, string localName)
        {
            foreach (XmlNode n in node.SelectNodes(".//*[local-name()='" + localName + "']"))
            {
                return (XmlElement)n;
            }
            return null;
        }
    }
}
