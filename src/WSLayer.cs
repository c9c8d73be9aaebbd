/*
 * Wraps calls to the ServiceWse web service proxy for introduce data and turns failures into modal
 * Windows Forms error boxes. Each public method builds a fresh proxy through
 * GetWebServiceReference. That method takes the endpoint from application settings, or a fixed
 * local address when the setting is absent, applies the ClientPolicy policy and attaches a
 * credential header carrying frmMain.guid. The service call runs in a try block: WebException and
 * other exceptions go to HandleWebServicesException, and SoapException goes to
 * HandleSoapException, which picks a message by the fault's Actor and then logs the fault message.
 * On a caught failure, callers get null or false rather than an exception.
 */
namespace DormeVan.WinIntroduce
{
	using System;
    using System.Data;
    using System.Net;
    using System.Configuration;
    using System.Web.Services.Protocols;
    using DormeVan.SystemFrameworks;
    using DormeVan.WinIntroduce.WebService;
    
	/// <summary>
	/// 调用WebServices的服务层，处理各类异常
	/// </summary>
	public class WSLayer
	{
        //IV2003
        public const string IV_WEBEXCEPTION_TEXT = "远程服务器没有响应，请稍后再试！";
        public const string IV_WEBEXCEPTION_TITLE = "网络错误";
        public const string IV_SOAPEXCEPTION_TEXT = "系统没有通过鉴权！";
        public const string IV_SOAPEXCEPTION_TITLE = "鉴权错误";
        public const string IV_EXCEPTION_TEXT = "系统发生错误，请通知系统管理员！";
        public const string IV_EXCEPTION_TITLE = "系统错误";
        //Soap
        public const string SP_LOGON_TEXT = "用户名或密码有误！";
        public const string SP_LOGON_TITLE = "登录错误";
        public const string SP_SECURITY_TEXT = "系统没有通过鉴权！";
        public const string SP_SECURITY_TITLE = "鉴权错误";
        public const string SP_LOGIC_TEXT = "系统发生错误，请通知系统管理员！";
        public const string SP_LOGIC_TITLE = "系统错误";
        public const string SP_CONCURRENCY_TEXT = "系统并发错误！";
        public const string SP_CONCURRENCY_TITLE = "并发错误";
        public const string SP_LICENSE_TEXT = "授权用户数已满！";
        public const string SP_LICENSE_TITLE = "用户数已满";
        
        /// <summary>
        /// Shows the error box that matches the failure kind. SoapException reuses the
        /// security-check message, the same one an Actor of "Security" gives. Any other enum value
        /// shows nothing.
        /// </summary>
        public static void HandleWebServicesException(WebServicesExceptionType exceptionType)
        {
            switch(exceptionType)
            {
                case  WebServicesExceptionType.WebException:
                    System.Windows.Forms.MessageBox.Show(IV_WEBEXCEPTION_TEXT,
                        IV_WEBEXCEPTION_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case WebServicesExceptionType.SoapException:
                    System.Windows.Forms.MessageBox.Show(SP_SECURITY_TEXT,
                        SP_SECURITY_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case WebServicesExceptionType.Exception:
                    System.Windows.Forms.MessageBox.Show(IV_EXCEPTION_TEXT,
                        IV_EXCEPTION_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Chooses the message by an exact, case-sensitive match on the fault's Actor string. An
        /// unknown or null Actor falls to default and shows the network-error message. The fault
        /// message is written to UserLog only after the box is dismissed, because MessageBox.Show
        /// blocks until then.
        /// </summary>
        public static void HandleSoapException(SoapException soapEx)
        {
            switch (soapEx.Actor)
            {
                case "Security":
                    System.Windows.Forms.MessageBox.Show(SP_SECURITY_TEXT,
                        SP_SECURITY_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case "Logon":
                    System.Windows.Forms.MessageBox.Show(SP_LOGON_TEXT,
                        SP_LOGON_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case "UserInvalid":
                    System.Windows.Forms.MessageBox.Show("该用户名已失效！",
                        SP_LOGON_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case "Logic":
                    System.Windows.Forms.MessageBox.Show(SP_LOGIC_TEXT,
                        SP_LOGIC_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case "Concurrency":
                    System.Windows.Forms.MessageBox.Show(SP_CONCURRENCY_TEXT,
                        SP_CONCURRENCY_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case "License":
                    System.Windows.Forms.MessageBox.Show(SP_LICENSE_TEXT,
                        SP_LICENSE_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    break;
				// An empty Actor with the fault code InvalidSecurity is treated as a local clock
				// problem: the user is told to correct the time and the process exits with code 0,
				// so nothing is logged. An empty Actor with any other code shows nothing and is
				// only logged.
				case "":
					if (soapEx.Code.Name == "InvalidSecurity")
					{
						DormeVan.WinMain.Helper.MsgWarning("计算机本地时间不准，请调整计算机本地时间再重试！");	
						System.Environment.Exit(0);	
					}							
					break;
                default:
                    HandleWebServicesException(WebServicesExceptionType.WebException);
                    break;
            }
            UserLog.Write(soapEx.Message);
        }
		
		#region GetWebServiceReference

        /// <summary>
        /// Used by all three introduce calls: the proxy authenticates with the session guid held by
        /// frmMain rather than a user name and password.
        /// </summary>
        internal static ServiceWse GetWebServiceReference()
        {
            return GetWebServiceReference(DormeVan.WinMain.frmMain.guid);
        }

        /// <summary>
        /// Builds the same proxy as the guid overload, but fills Username and Password in the
        /// credential header instead of Guid.
        /// </summary>
        private static ServiceWse GetWebServiceReference(string username, string password)
        {
            ServiceWse service = new ServiceWse();
            // A missing setting gives null and selects the fixed local endpoint; an empty string
            // would be used as the URL as it stands.
            string strEbsURI = ConfigurationManager.AppSettings[DormeVan.WinMain.frmMain.c_ServiceUriKey];
            if (strEbsURI != null)
            {
                service.Url = strEbsURI;
            }
            else
            {
                service.Url = "http://localhost/iCargo_WebService/Service.asmx";
            }
            service.SetPolicy("ClientPolicy");

            CredentialSoapHeader sh = new CredentialSoapHeader();
            sh.Username = username;
            sh.Password = password;
            service.CredentialSoapHeaderValue = sh;
            return service;
        }

        /// <summary>
        /// A new proxy is created on each call, so a changed frmMain.guid takes effect on the next
        /// service call.
        /// </summary>
        private static ServiceWse GetWebServiceReference(string guid)
        {
            ServiceWse service = new ServiceWse();
            string strEbsURI = ConfigurationManager.AppSettings[DormeVan.WinMain.frmMain.c_ServiceUriKey];
            if (strEbsURI != null)
            {
                service.Url = strEbsURI;
            }
            else
            {
                service.Url = "http://localhost/iCargo_WebService/Service.asmx";
            }
            service.SetPolicy("ClientPolicy");

            CredentialSoapHeader sh = new CredentialSoapHeader();
            sh.Guid = guid;
            service.CredentialSoapHeaderValue = sh;
            return service;
        }
		#endregion

        /// <summary>
        /// Points an existing proxy at the DataServiceUrl setting, or at the fixed local address
        /// when that setting is absent. It authenticates with the current process's Windows
        /// credentials rather than a soap header.
        /// </summary>
        private static void InitWebServiceProxy(ServiceWse service)
        {
            string url = ConfigurationManager.AppSettings["DataServiceUrl"];
            if (url != null)
            {
                service.Url = url;
            }
            else
            {
                service.Url = "http://localhost/iCargo_WebService/Service.asmx";
            }
            service.Credentials = CredentialCache.DefaultCredentials;
        }

        #region IntroduceWS
        /// <summary>
        /// Returns the introduce record for one ID as a DataSet, or null after an error box when
        /// the call fails.
        /// </summary>
        public static DataSet GetIntroduceByIntroduceID(string id)
        {
            DataSet dsData = null;
            // The proxy is built outside the try, so an exception while creating it reaches the
            // caller without a message box.
            ServiceWse service = GetWebServiceReference();
            try
            {
                dsData = service.GetIntroduceByIntroduceID(id);
            }
            catch (WebException)
            {
                HandleWebServicesException(WebServicesExceptionType.WebException);
            }
            catch (SoapException soapEx)
            {
                HandleSoapException(soapEx);
            }
            catch (Exception)
            {
                // Anything that is neither a web nor a SOAP failure gets the generic system-error
                // box, and dsData stays null.
                HandleWebServicesException(WebServicesExceptionType.Exception);
            }
            return dsData;
        }
        
        /// <summary>
        /// Follows the same pattern as GetIntroduceByIntroduceID, passing the condition string to
        /// the service unchanged; null again means failure.
        /// </summary>
        public static DataSet GetIntroduceByCondition(string condition)
        {
			DataSet dsData = null;
			ServiceWse service = GetWebServiceReference();
			try
			{
                dsData = service.GetIntroduceByCondition(condition);
			}
			catch (WebException)
			{
				HandleWebServicesException(WebServicesExceptionType.WebException);
			}
			catch (SoapException soapEx)
			{
				HandleSoapException(soapEx);
			}
			catch (Exception)
            {
				HandleWebServicesException(WebServicesExceptionType.Exception);
			}
			return dsData;
		}
        
        /// <summary>
        /// Sends the DataSet to the service and returns the service's answer. False covers both a
        /// false result from the service and any caught failure; the two differ only in whether an
        /// error box appeared.
        /// </summary>
        public static bool SaveIntroduce(DataSet introduceData)
		{
			bool retVal = false; 
			ServiceWse service = GetWebServiceReference();
			try
			{
                retVal = service.SaveIntroduce(introduceData);
			}
			catch (WebException)
			{
				HandleWebServicesException(WebServicesExceptionType.WebException);
			}
			catch (SoapException soapEx)
			{
				HandleSoapException(soapEx);
			}
			catch (Exception)
            {
				HandleWebServicesException(WebServicesExceptionType.Exception);
			}
			return retVal; 
		}
        #endregion IntroduceWS
	}
}
