/*
 * Copies each table named from the third argument on out of the first database file and into a
 * table of the same name in the second, then prints one summary line for each table copied. A
 * table with rows that failed to insert does not stop the tables after it. The exit code is 0 only
 * when every row of every table was added.
 */
using System;
using System.Data;
using JalbeTra;

namespace JalbeTraExample
{
    /// <summary>
    /// Copies the tables named on the command line from the first database file into the second,
    /// then prints the copy's summary.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: JalbeTraExample Source Destination Table [Table ...]");
                return 1;
            }

            const string jetConnection = "Provider=Microsoft.Jet.OLEDB.4.0;data source={0};Jet OLEDB:Database Password=;";
            using (var dbCopy = new DbNetCopy(new DbNetData(String.Format(jetConnection, args[0]), DataProvider.OleDb),
                                              new DbNetData(String.Format(jetConnection, args[1]), DataProvider.OleDb)))
            {
                // CopyTable throws NotSupportedException for any other option, so this must be set
                // before the loop.
                dbCopy.CopyOption = CopyOptions.AppendPreserveVersionField;
                bool ok = true;
                for (int i = 2; i < args.Length; i++)
                {
                    // Using &= rather than && still runs CopyTable for every later table after one
                    // returns false. Once any table has a failed row, ok stays false.
                    ok &= dbCopy.CopyTable(args[i], args[i]);
                }

                foreach (DataRow row in dbCopy.SummaryDataTable().Rows)
                {
                    Console.WriteLine("{0} : {1} lu(s), {2} ajouté(s), {3} mis à jour, {4} erreur(s)", row["SourceTableName"],
                        row["RecordsRead"], row["RecordsAdded"], row["RecordsUpdated"], row["Exceptions"]);
                }
                return ok ? 0 : 1;
            }
        }
    }
}
