/*
 * Creates, opens and queries temporary database files through DbNetData, so the tests reach them
 * by the same connection path as the code under test.
 */
using System.IO;
using JalbeTra;

namespace BackEnd.Tests
{
    /// <summary>
    /// Makes stand-in database files and opens them as DBBuilder does.
    /// </summary>
    internal static class TestDatabases
    {
        public static DbNetData Open(string path)
        {
            // The connection uses only the data source key; the provider and password keys are
            // ignored.
            return new DbNetData("Provider=Microsoft.Jet.OLEDB.4.0;data source=" + path + ";Jet OLEDB:Database Password=<database-password>;",
                DataProvider.OleDb);
        }

        public static string Create(params string[] statements)
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory("db").FullName, "base.mdb");
            // An empty file is written first, because the connection opens in read-write mode and
            // a missing file is an error.
            File.WriteAllBytes(path, new byte[0]);
            using (var db = Open(path))
            {
                foreach (var sql in statements)
                {
                    // Statements run one after another on the shared Command.
                    db.Command.CommandText = sql;
                    db.Command.ExecuteNonQuery();
                }
            }
            return path;
        }

        public static object Scalar(string path, string sql)
        {
            using (var db = Open(path))
            {
                db.Command.CommandText = sql;
                // Integer results come back as long, hence values such as 2L in the tests.
                return db.Command.ExecuteScalar();
            }
        }
    }
}
