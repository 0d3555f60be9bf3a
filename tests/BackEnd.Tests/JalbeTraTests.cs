/*
 * Copies tables between two files made by TestDatabases, then checks the rows that land in the
 * target, the running counts passed to OnSourceRowRead and the summary row each CopyTable call
 * appends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using JalbeTra;
using Xunit;

namespace BackEnd.Tests
{
    public class JalbeTraTests
    {
        [Fact]
        public void CopyTable_CopiesEveryColumnOrTheGivenOnes()
        {
            string source = TestDatabases.Create(
                "CREATE TABLE Clients (Id INTEGER, Nom TEXT)",
                "INSERT INTO Clients VALUES (1, 'Durand'), (2, 'Martin'), (3, 'Petit')",
                "CREATE TABLE Commandes (Id INTEGER, Client INTEGER, Ancien TEXT)",
                "INSERT INTO Commandes VALUES (10, 1, 'x'), (11, 3, 'y')");
            string target = TestDatabases.Create(
                "CREATE TABLE Clients (Id INTEGER, Nom TEXT)",
                "CREATE TABLE Commandes (Id INTEGER, Client INTEGER)");
            var rowsRead = new List<long>();

            using (var dbCopy = new DbNetCopy(TestDatabases.Open(source), TestDatabases.Open(target)))
            {
                dbCopy.CopyOption = CopyOptions.AppendPreserveVersionField;
                dbCopy.OnSourceRowRead += (o, e) => rowsRead.Add(e.RowsRead);

                Assert.True(dbCopy.CopyTable("Clients", "Clients"));
                // The column list leaves out Ancien, which the target Commandes lacks.
                Assert.True(dbCopy.CopyTable("Commandes", "Commandes", new ArrayList { "Id", "Client" }));

                // The count starts again at 1 on each call: 3 Clients rows, then 2 Commandes rows.
                Assert.Equal(new long[] { 1, 2, 3, 1, 2 }, rowsRead);
                DataRowCollection summary = dbCopy.SummaryDataTable().Rows;
                Assert.Equal(2, summary.Count);
                // RecordsUpdated is 0, since CopyTable only inserts.
                Assert.Equal(new object[] { "Clients", 3L, 3L, 0L, 0L }, summary[0].ItemArray);
                Assert.Equal(new object[] { "Commandes", 2L, 2L, 0L, 0L }, summary[1].ItemArray);
            }

            Assert.Equal("Martin", TestDatabases.Scalar(target, "SELECT Nom FROM Clients WHERE Id = 2"));
            Assert.Equal(3L, TestDatabases.Scalar(target, "SELECT Client FROM Commandes WHERE Id = 11"));
        }

        [Fact]
        public void CopyTable_CountsARefusedRowAndGoesOn()
        {
            string source = TestDatabases.Create(
                "CREATE TABLE Clients (Id INTEGER, Nom TEXT)",
                "INSERT INTO Clients VALUES (1, 'Durand'), (2, 'Martin')");
            // The primary key and existing row 1 make the insert of source row 1 fail.
            string target = TestDatabases.Create(
                "CREATE TABLE Clients (Id INTEGER PRIMARY KEY, Nom TEXT)",
                "INSERT INTO Clients VALUES (1, 'Modèle')");

            using (var dbCopy = new DbNetCopy(TestDatabases.Open(source), TestDatabases.Open(target)))
            {
                dbCopy.CopyOption = CopyOptions.AppendPreserveVersionField;

                Assert.False(dbCopy.CopyTable("Clients", "Clients"));

                // 2 read, 1 added, 1 exception: the duplicate is counted and the copy continues.
                Assert.Equal(new object[] { "Clients", 2L, 1L, 0L, 1L }, dbCopy.SummaryDataTable().Rows[0].ItemArray);
            }
            // The row after the refused one was still inserted.
            Assert.Equal("Martin", TestDatabases.Scalar(target, "SELECT Nom FROM Clients WHERE Id = 2"));
        }
    }
}
