// Stand-in for WSE 3.0 (Microsoft.Web.Services3), which no package registry serves: the client
// protocol that the web-service proxy derives from. It applies no policy: SetPolicy keeps the name.
namespace Microsoft.Web.Services3
{
	public class WebServicesClientProtocol : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		public string PolicyName { get; private set; }

		public void SetPolicy(string policyName)
		{
			PolicyName = policyName;
		}
	}
}

namespace Microsoft.Web.Services3.Messaging
{
}
