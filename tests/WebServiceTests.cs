/*
 * Integration tests run the WSLayer and WebServicesLayer client calls against a shared Server
 * fixture. They check query results, the saving of added, changed and deleted rows, and which
 * dialog each SOAP fault actor produces. Each test compares the dialogs from Ui.Dialogs() with an
 * exact expected list, and the constructor calls it once first so that comparison covers only that
 * test's own calls.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Services.Protocols;
using DormeVan.WinMain;
using Xunit;

namespace DormeVan.WinIntroduce.Tests
{
	[Collection("server")]
	public class WebServiceTests
	{
		private readonly Server server;

		public WebServiceTests(Server server)
		{
			this.server = server;
			Ui.Dialogs();
		}

		[Fact]
		public void ReadsIntroductionsByIdAndByCondition()
		{
			DataRow row = WSLayer.GetIntroduceByIntroduceID("2").Tables[0].Rows.Cast<DataRow>().Single();
			Assert.Equal("订单录入", row["ResourceDesc"]);
			Assert.Equal(Server.Url + "files/orders.wmv", row["ResourcePath"]);

			DataTable empty = WSLayer.GetIntroduceByCondition(" WHERE ResourcePath = ''").Tables[0];
			Assert.Equal("3", empty.Rows.Cast<DataRow>().Single()["IntroduceID"]);
		}

		[Fact]
		public void SavesAddedChangedAndDeletedRows()
		{
			// The ID "none" matches no row, so the result is an empty table that still has the
			// schema; the rows added below fill its four columns in order.
			DataSet data = WSLayer.GetIntroduceByIntroduceID("none");
			DataTable table = data.Tables[0];
			table.Rows.Add("t1", "", "新增一", "");
			table.Rows.Add("t2", "", "新增二", "");
			Assert.True(WSLayer.SaveIntroduce(data));

			data = WSLayer.GetIntroduceByCondition(" WHERE IntroduceID LIKE 't%' ORDER BY IntroduceID");
			table = data.Tables[0];
			Assert.Equal(2, table.Rows.Count);
			table.Rows[0]["Memo"] = "已修改";
			// With ORDER BY IntroduceID, row 1 is "t2"; Delete only marks it, so SaveIntroduce
			// sends a delete for it.
			table.Rows[1].Delete();
			Assert.True(WSLayer.SaveIntroduce(data));

			DataRow kept = WSLayer.GetIntroduceByCondition(" WHERE IntroduceID LIKE 't%'").Tables[0].Rows.Cast<DataRow>().Single();
			Assert.Equal("已修改", kept["Memo"]);
			kept.Delete();
			// Removing the last "t" row lets the test run again from an empty start.
			Assert.True(WSLayer.SaveIntroduce(kept.Table.DataSet));
			Assert.Empty(Ui.Dialogs());
		}

		[Fact]
		public void AFaultShowsTheDialogOfItsActorAndIsLogged()
		{
			// The unbalanced parenthesis makes the server query fail; the call returns null rather
			// than throwing.
			Assert.Null(WSLayer.GetIntroduceByCondition(" WHERE ("));

			Assert.Equal(new[] { "系统错误: " + WSLayer.SP_LOGIC_TEXT }, Ui.Dialogs());
			string log = File.ReadLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserLog.txt")).Last();
			Assert.Contains("incomplete input", log);
		}

		[Theory]
		[InlineData("Security", "鉴权错误: 系统没有通过鉴权！")]
		[InlineData("Logon", "登录错误: 用户名或密码有误！")]
		[InlineData("UserInvalid", "登录错误: 该用户名已失效！")]
		[InlineData("Concurrency", "并发错误: 系统并发错误！")]
		[InlineData("License", "用户数已满: 授权用户数已满！")]
		[InlineData("Unknown", "网络错误: 远程服务器没有响应，请稍后再试！")]
		[InlineData("", null)]
		public void TheActorPicksTheDialog(string actor, string dialog)
		{
			WSLayer.HandleSoapException(new SoapException("fault " + actor, SoapException.ServerFaultCode, actor));

			// An empty actor expects no dialog at all.
			Assert.Equal(dialog == null ? new string[0] : new[] { dialog }, Ui.Dialogs());
		}

		[Fact]
		public void WithTheServerDownCallsShowTheNetworkErrorAndGiveNoResult()
		{
			server.Stop();
			try
			{
				Assert.Null(WSLayer.GetIntroduceByCondition(" WHERE 1=1"));
				Assert.False(WSLayer.SaveIntroduce(new DataSet()));
				Assert.Null(WebServicesLayer.GetSysParmValueBySysParmID("IntroduceWave"));
				// Each of the three calls adds one network dialog.
				Assert.Equal(Enumerable.Repeat("网络错误: " + WSLayer.IV_WEBEXCEPTION_TEXT, 3), Ui.Dialogs());
			}
			finally
			{
				// Restarting in finally keeps the server up for later tests in the collection.
				server.Start();
			}
		}

		[Fact]
		public void ReportedExceptionsAreKeptInTheServersLog()
		{
			WebServicesLayer.ReportException("Operator:7 grid failed");

			Assert.Contains("Operator:7 grid failed", File.ReadAllText(Path.Combine(Server.Folder, "ReportedExceptions.log")));
		}
	}
}
