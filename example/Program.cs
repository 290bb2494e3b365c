/*
 * Runs a Dao query for GetLastID and logs whether it came back null or with how many rows, then
 * logs a two-row sample table through Logger.Debug and an error carrying an exception.
 */
using System;
using System.Data;

namespace GARVEDOR.Frame.Example
{
    public class Program
    {
        /// <summary>
        /// 호스트 역할: Dao 생성(라이선스 확인), 조회, 로깅
        /// </summary>
        public static void Main()
        {
            Dao dao = new Dao();
            DataTable result = dao.QueryForDataTable("GetLastID", null);
            Logger.Warn("QueryForDataTable(GetLastID): " + (result == null ? "refused by the licence check (null)" : result.Rows.Count + " rows"));

            DataTable table = new DataTable("sample");
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name");
            table.Rows.Add(1, "alpha");
            table.Rows.Add(2, "beta");
            Logger.Debug(table, "log");

            Logger.Error("example error", new InvalidOperationException("something failed"));
        }
    }
}
