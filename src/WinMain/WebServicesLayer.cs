/*
 * Wraps web-service calls so a failure goes to WSLayer's handlers and becomes a fixed fallback
 * value instead of an exception. Each call gets a proxy from WSLayer, runs one method on it, and
 * sorts network, SOAP and other errors into separate handlers.
 */
using System;
using System.Net;
using System.Web.Services.Protocols;
using DormeVan.SystemFrameworks;
using DormeVan.WinIntroduce;
using DormeVan.WinIntroduce.WebService;

namespace DormeVan.WinMain
{
	/// <summary>
	/// 主程序调用的 Web 服务，异常由 WSLayer 处理：失败时对话框已显示，返回 failed。
	/// </summary>
	public class WebServicesLayer
	{
		public static string GetSysParmValueBySysParmID(string sysParmID)
		{
			return Call(service => service.GetSysParmValueBySysParmID(sysParmID), null);
		}

		public static void ReportException(string exceptionText)
		{
			// The lambda returns a value only so it can share Call. The true/false result is
			// discarded.
			Call(service => { service.ReportException(exceptionText); return true; }, false);
		}

		private static T Call<T>(Func<ServiceWse, T> call, T failed)
		{
			try
			{
				return call(WSLayer.GetWebServiceReference());
			}
			catch (WebException)
			{
				WSLayer.HandleWebServicesException(WebServicesExceptionType.WebException);
			}
			catch (SoapException soapEx)
			{
				WSLayer.HandleSoapException(soapEx);
			}
			catch (Exception)
			{
				WSLayer.HandleWebServicesException(WebServicesExceptionType.Exception);
			}
			return failed;
		}
	}
}
