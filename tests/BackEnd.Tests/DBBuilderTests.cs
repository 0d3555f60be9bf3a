/*
 * Drives DBBuilder's task engine against database files made by TestDatabases. A plan loaded by
 * PrinotecCopyDbToolsMgr, or a single PrinotecCopyDbToolsMgrTask, runs its tasks on a DbNetCopy
 * whose source is the damaged file and whose target is the model. Each test then checks the
 * model's rows, the DbNetCopy summary and the progression events raised along the way. Plan writes
 * inline XML to a new file so LoadFromFile can read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DBBuilder;
using JalbeTra;
using Xunit;
using Progression = DBBuilder.PrinotecCopyDbToolsTaskProgressionEvent;

namespace BackEnd.Tests
{
    /// <summary>
    /// DBBuilder's engine, joined as MainWindowViewModel._trait joins it; no WPF type is touched.
    /// </summary>
    public class DBBuilderTests
    {
        private static string Plan(string xml)
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory("plan").FullName, "plan.xml");
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void ShippedPlan_RepairsTheModelCopyWithTheDamagedRows()
        {
            // The model's Clients has a primary key and its own row 1, which a plain append of the
            // damaged row 1 would collide with.
            string model = TestDatabases.Create(
                "CREATE TABLE Clients (Id INTEGER PRIMARY KEY, Nom TEXT)",
                "INSERT INTO Clients VALUES (1, 'Modèle')",
                "CREATE TABLE Commandes (Id INTEGER PRIMARY KEY, Client INTEGER)");
            // Commandes here has an extra Ancien column that the model lacks, so a copy of every
            // column would fail on each row.
            string damaged = TestDatabases.Create(
                "CREATE TABLE Clients (Id INTEGER, Nom TEXT)",
                "INSERT INTO Clients VALUES (1, 'Durand'), (2, 'Martin')",
                "CREATE TABLE Commandes (Id INTEGER, Client INTEGER, Ancien TEXT)",
                "INSERT INTO Commandes VALUES (10, 2, 'x')");
            var mgr = new PrinotecCopyDbToolsMgr();
            var events = new List<Progression>();
            mgr.TaskProgress += (o, e) => events.Add(e);

            // The plan ships in a data folder beside the test binaries.
            mgr.LoadFromFile(Path.Combine(AppContext.BaseDirectory, "data", "PlanReparation.xml"));

            using (var dbCopy = new DbNetCopy(TestDatabases.Open(damaged), TestDatabases.Open(model)))
            {
                dbCopy.CopyOption = CopyOptions.AppendPreserveVersionField;
                dbCopy.CopyMode = CopyModes.AllowReadOnlyFiles;
                // Every task in every group must return true.
                mgr.TaskGroups.ForEach(tg => tg.TasksList.ForEach(t => Assert.True(t.Execute(dbCopy))));

                // One summary row per copied table, in the order the plan copies them.
                Assert.Equal(new[] { "Clients", "Commandes" }, dbCopy.SummaryDataTable().Select().Select(r => r["SourceTableName"]));
            }
            // Id 1 reads "Durand" and only two rows remain, so the model's own row 1 is gone
            // before the damaged rows arrive.
            Assert.Equal("Durand", TestDatabases.Scalar(model, "SELECT Nom FROM Clients WHERE Id = 1"));
            Assert.Equal(2L, TestDatabases.Scalar(model, "SELECT count(*) FROM Clients"));
            Assert.Equal(2L, TestDatabases.Scalar(model, "SELECT Client FROM Commandes WHERE Id = 10"));
            Assert.DoesNotContain(events, e => e.TaskResult == Progression.Result.Error);
            Assert.Equal(2, events.Count(e => e.TaskLevel == Progression.Level.Task && e.TaskStage == Progression.Stage.Running));
            // Worked example: Clients has two rows, giving 50 after the first and 100 after the
            // second; Commandes has one row, giving 100.
            Assert.Equal(new[] { 50, 100, 100 }, events.Where(e => e.TaskLevel == Progression.Level.CopyRow).Select(e => e.ProgressPercent));
        }

        [Fact]
        public void CopyTables_FailsOnTablesTheTargetLacksAndPassesAnEmptyTable()
        {
            string model = TestDatabases.Create("CREATE TABLE Clients (Id INTEGER)");
            string damaged = TestDatabases.Create(
                "CREATE TABLE Clients (Id INTEGER)",
                "CREATE TABLE Commandes (Id INTEGER)",
                "INSERT INTO Commandes VALUES (10)",
                "CREATE TABLE Factures (Id INTEGER)");
            // The tables are handled in list order: Commandes and Factures exist only in the
            // source, and Clients exists in both but is empty.
            var task = new PrinotecCopyDbToolsMgrTask(PrinotecCopyDbToolsMgrTask.TaskTypeEnum.CopyTables, "Commandes,Factures,Clients");
            var done = new List<Progression>();
            task.TaskProgress += (o, e) => { if (e.TaskStage == Progression.Stage.Done) done.Add(e); };

            using (var dbCopy = new DbNetCopy(TestDatabases.Open(damaged), TestDatabases.Open(model)))
            {
                dbCopy.CopyOption = CopyOptions.AppendPreserveVersionField;
                // False because at least one table in the list failed, even though Clients
                // succeeded.
                Assert.False(task.Execute(dbCopy));
            }

            // One Done event per table, in list order.
            Assert.Equal(new[] { Progression.Result.Error, Progression.Result.Error, Progression.Result.Success }, done.Select(e => e.TaskResult));
            Assert.Equal("La table Factures introuvable dans la BDD Destination !", done[1].DoneMsg);
            // An empty source table counts as success.
            Assert.Equal("Effectué avec succès, Pas d'enregs à copier", done[2].DoneMsg);
        }

        [Fact]
        public void LoadFromFile_KeepsOnlyCompleteTasksOfTheLastFile()
        {
            var mgr = new PrinotecCopyDbToolsMgr();
            // The first task has no Name and the second has no GroupId; only the third has both.
            // Its ClearTables, lacking a Tables attribute, adds no task.
            mgr.LoadFromFile(Plan(
                "<Tasks Description=\"Premier\">" +
                "<Task GroupId=\"1\"><CopyTables Tables=\"A\"/></Task>" +
                "<Task Name=\"Sans groupe\"><CopyTables Tables=\"B\"/></Task>" +
                "<Task Name=\"Complet\" GroupId=\"3\"><ClearTables/><CopyTables Tables=\"C\"/></Task>" +
                "</Tasks>"));

            var group = Assert.Single(mgr.TaskGroups);
            Assert.Equal("C", Assert.Single(group.TasksList).TablesList);

            // A second load replaces the first plan's groups instead of adding to them.
            mgr.LoadFromFile(Plan("<Tasks Description=\"Second\"><Task Name=\"Autre\" GroupId=\"9\"><ClearTables Tables=\"D\"/></Task></Tasks>"));

            Assert.Equal("9", Assert.Single(mgr.TaskGroups).GroupId);
        }
    }
}
