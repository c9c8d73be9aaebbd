/*
 * Converts a database field value to a string, giving empty for null and DBNull.
 */
namespace DormeVan.Common
{
	public class GHelper
	{
		/// <summary>数据库取值转为字符串，null 和 DBNull 为空串</summary>
		public static string GetDBString(object value)
		{
			return value == null || value == System.DBNull.Value ? "" : value.ToString();
		}
	}
}
