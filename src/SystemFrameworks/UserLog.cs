/*
 * Appends timestamped lines to UserLog.txt in the program folder, and names the kinds of
 * web-service failure that callers hand on.
 */
using System;
using System.IO;

namespace DormeVan.SystemFrameworks
{
	public enum WebServicesExceptionType
	{
		WebException,
		SoapException,
		Exception
	}

	/// <summary>
	/// 用户日志：每行一个时间和一段文字，追加到程序目录下的 UserLog.txt。
	/// </summary>
	public class UserLog
	{
		public static void Write(string text)
		{
			File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserLog.txt"),
				DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
		}
	}
}
