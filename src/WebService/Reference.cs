// The SOAP client proxy of the introduction web service, as its WSDL gives it (document/literal,
// namespace http://tempuri.org/), with the credential header sent on every call.
namespace DormeVan.WinIntroduce.WebService
{
	using System.Data;
	using System.Web.Services;
	using System.Web.Services.Protocols;

	/// <summary>
	/// Request body elements are written in this namespace. The test server echoes it back in its
	/// response element.
	/// </summary>
	[WebServiceBinding(Name = "ServiceSoap", Namespace = "http://tempuri.org/")]
	public class ServiceWse : Microsoft.Web.Services3.WebServicesClientProtocol
	{
		/// <summary>
		/// Every method below sends this object as a SOAP header, so set it before calling.
		/// </summary>
		public CredentialSoapHeader CredentialSoapHeaderValue;

		[SoapHeader("CredentialSoapHeaderValue")]
		[SoapDocumentMethod("http://tempuri.org/GetIntroduceByIntroduceID")]
		public DataSet GetIntroduceByIntroduceID(string introduceID)
		{
			// Invoke returns the out values. Index 0 is the method's return value, here a DataSet
			// read back from the schema and diffgram the server writes.
			return (DataSet)Invoke("GetIntroduceByIntroduceID", new object[] { introduceID })[0];
		}

		[SoapHeader("CredentialSoapHeaderValue")]
		[SoapDocumentMethod("http://tempuri.org/GetIntroduceByCondition")]
		public DataSet GetIntroduceByCondition(string condition)
		{
			return (DataSet)Invoke("GetIntroduceByCondition", new object[] { condition })[0];
		}

		[SoapHeader("CredentialSoapHeaderValue")]
		[SoapDocumentMethod("http://tempuri.org/SaveIntroduce")]
		public bool SaveIntroduce(DataSet introduceData)
		{
			// A DataSet travels as schema plus diffgram, so the receiver can tell which rows were
			// added, changed or deleted.
			return (bool)Invoke("SaveIntroduce", new object[] { introduceData })[0];
		}

		[SoapHeader("CredentialSoapHeaderValue")]
		[SoapDocumentMethod("http://tempuri.org/GetSysParmValueBySysParmID")]
		public string GetSysParmValueBySysParmID(string sysParmID)
		{
			return (string)Invoke("GetSysParmValueBySysParmID", new object[] { sysParmID })[0];
		}

		[SoapHeader("CredentialSoapHeaderValue")]
		[SoapDocumentMethod("http://tempuri.org/ReportException")]
		public void ReportException(string exceptionText)
		{
			// The method returns nothing, so the result array is not read.
			Invoke("ReportException", new object[] { exceptionText });
		}
	}

	/// <summary>
	/// The header element goes out in the service namespace. The test server does not check these
	/// three fields.
	/// </summary>
	[System.Xml.Serialization.XmlRoot(Namespace = "http://tempuri.org/")]
	public class CredentialSoapHeader : SoapHeader
	{
		public string Username;
		public string Password;
		public string Guid;
	}
}
