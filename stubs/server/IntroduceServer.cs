// Stand-in for the introduction web service (an ASMX service that is not in this repository).
// It answers, on this machine only, the SOAP 1.1 calls that DormeVan.WinIntroduce.WebService.ServiceWse
// makes, keeps its data in SQLite (made from schema.sql at the first start) and serves the files of
// its folder files/ over plain GET. The credential header is taken as sent.
// Usage: mono IntroduceServer.exe [prefix, default http://127.0.0.1:8731/] [database file]
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Xml;
using Mono.Data.Sqlite;

class IntroduceServer
{
	const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
	const string SelectIntroduce = "SELECT IntroduceID, ResourcePath, ResourceDesc, Memo FROM Introduce";
	static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
	static string connectionString;
	static string reportLog;

	static void Main(string[] args)
	{
		string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8731/";
		string database = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(dir, "introduce.db"));
		connectionString = "Data Source=" + database;
		reportLog = Path.Combine(Path.GetDirectoryName(database), "ReportedExceptions.log");
		if (!File.Exists(database))
			Execute(File.ReadAllText(Path.Combine(dir, "schema.sql")), "@base", prefix);

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("Listening on " + prefix + ", database " + database);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try
			{
				if (context.Request.HttpMethod == "GET")
					ServeFile(context);
				else
					Answer(context);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
			}
			finally
			{
				context.Response.Close();
			}
		}
	}

	static void ServeFile(HttpListenerContext context)
	{
		string path = Path.Combine(dir, "files", Path.GetFileName(context.Request.Url.AbsolutePath));
		if (!File.Exists(path))
		{
			context.Response.StatusCode = 404;
			return;
		}
		byte[] content = File.ReadAllBytes(path);
		context.Response.ContentLength64 = content.Length;
		context.Response.OutputStream.Write(content, 0, content.Length);
	}

	static void Answer(HttpListenerContext context)
	{
		XmlDocument envelope = new XmlDocument();
		envelope.Load(context.Request.InputStream);
		XmlNamespaceManager ns = new XmlNamespaceManager(envelope.NameTable);
		ns.AddNamespace("soap", SoapNs);
		XmlElement call = (XmlElement)envelope.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
		object result = null;
		Exception fault = null;
		try
		{
			result = Invoke(call.LocalName, call.FirstChild);
		}
		catch (Exception ex)
		{
			fault = ex;
			context.Response.StatusCode = 500;
		}

		context.Response.ContentType = "text/xml; charset=utf-8";
		using (XmlWriter w = XmlWriter.Create(context.Response.OutputStream))
		{
			w.WriteStartElement("soap", "Envelope", SoapNs);
			w.WriteStartElement("Body", SoapNs);
			if (fault != null)
			{
				// "Logic" is the actor that the client shows as a failure of the server's own work.
				w.WriteStartElement("Fault", SoapNs);
				w.WriteElementString("faultcode", "soap:Server");
				w.WriteElementString("faultstring", fault.Message);
				w.WriteElementString("faultactor", "Logic");
				w.WriteEndElement();
			}
			else
			{
				w.WriteStartElement(call.LocalName + "Response", call.NamespaceURI);
				if (result != null)
				{
					w.WriteStartElement(call.LocalName + "Result", call.NamespaceURI);
					DataSet data = result as DataSet;
					if (data != null)
					{
						data.WriteXmlSchema(w);
						data.WriteXml(w, XmlWriteMode.DiffGram);
					}
					else
						w.WriteString(result is bool ? XmlConvert.ToString((bool)result) : (string)result);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			w.WriteEndElement();
			w.WriteEndElement();
		}
	}

	static object Invoke(string method, XmlNode argument)
	{
		string text = argument == null ? null : argument.InnerText;
		switch (method)
		{
			case "GetIntroduceByCondition":
				return Query(SelectIntroduce + text, null);
			case "GetIntroduceByIntroduceID":
				return Query(SelectIntroduce + " WHERE IntroduceID = @id", text);
			case "SaveIntroduce":
				Save(argument);
				return true;
			case "GetSysParmValueBySysParmID":
				return Execute("SELECT SysParmValue FROM SysParm WHERE SysParmID = @id", "@id", text) ?? "";
			case "ReportException":
				File.AppendAllText(reportLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
				return null;
			default:
				throw new NotSupportedException("Unknown method " + method);
		}
	}

	static DataSet Query(string sql, string id)
	{
		using (SqliteDataAdapter adapter = new SqliteDataAdapter(sql, connectionString))
		{
			if (id != null)
				adapter.SelectCommand.Parameters.AddWithValue("@id", id);
			DataSet data = new DataSet();
			adapter.Fill(data, "Introduce");
			return data;
		}
	}

	/// <summary>Writes the added, changed and deleted rows of the DataSet that travels as schema and diffgram.</summary>
	static void Save(XmlNode argument)
	{
		DataSet data = new DataSet();
		data.ReadXmlSchema(new XmlNodeReader(argument.FirstChild));
		data.ReadXml(new XmlNodeReader(argument.LastChild), XmlReadMode.DiffGram);
		using (SqliteDataAdapter adapter = new SqliteDataAdapter(SelectIntroduce, connectionString))
		using (new SqliteCommandBuilder(adapter))
			adapter.Update(data.Tables[0]);
	}

	static string Execute(string sql, string name, string value)
	{
		using (SqliteConnection connection = new SqliteConnection(connectionString))
		using (SqliteCommand command = new SqliteCommand(sql, connection))
		{
			connection.Open();
			command.Parameters.AddWithValue(name, value);
			return command.ExecuteScalar() as string;
		}
	}
}
