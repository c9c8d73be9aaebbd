// Stand-in for WSE 3.0 (Microsoft.Web.Services3), which no package registry serves: the client
// protocol that the web-service proxy derives from. It applies no policy.
namespace Microsoft.Web.Services3
{
	public class WebServicesClientProtocol : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		public void SetPolicy(string policyName)
		{
		}
	}
}

namespace Microsoft.Web.Services3.Messaging
{
}
