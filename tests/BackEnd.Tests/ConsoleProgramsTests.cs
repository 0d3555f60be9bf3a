/*
 * Starts each console program as a mono child process with its own fresh temporary working
 * directory, then checks the exit code, the captured standard output and the
 * applicationHost.config left in that folder. RunProgram finds the executable's path in the test
 * assembly's AssemblyMetadata attribute keyed by the program name. NewSiteFolder optionally seeds
 * the folder with a configuration, and Application reads the file back after the process has
 * exited. Since every run gets a new folder, no test sees another's file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Runs MakeIISApp and SetPublicPermission under Mono, as their users run them.
    /// </summary>
    public class ConsoleProgramsTests
    {
        /// <summary>
        /// Only "Default Web Site" starts with an application; "Intranet" is empty, so any
        /// application found under it must have been added by the program.
        /// </summary>
        private const string TwoSites =
            "<configuration><system.applicationHost><sites>" +
            "<site name=\"Default Web Site\" id=\"1\"><application path=\"/\"><virtualDirectory path=\"/\" physicalPath=\"/srv/www\"/></application></site>" +
            "<site name=\"Intranet\" id=\"2\"/>" +
            "</sites></system.applicationHost></configuration>";

        private static (int ExitCode, string Output) RunProgram(string name, string workDir, params string[] args)
        {
            // Single throws unless exactly one metadata attribute has this key; backslashes become
            // the platform separator so a Windows-style path resolves here.
            string exe = typeof(ConsoleProgramsTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == name).Value.Replace('\\', Path.DirectorySeparatorChar);
            var psi = new ProcessStartInfo("mono") { WorkingDirectory = workDir, RedirectStandardOutput = true };
            // Made absolute against the test's directory, because mono resolves a relative path
            // from WorkingDirectory, which is the temporary folder.
            psi.ArgumentList.Add(Path.GetFullPath(exe));
            foreach (var arg in args)
            {
                // ArgumentList passes each value as one argument even when it contains spaces.
                psi.ArgumentList.Add(arg);
            }
            using (var process = Process.Start(psi))
            {
                // Output is read to the end before waiting, so a child that fills the pipe cannot
                // block while the test waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        private static string NewSiteFolder(string config)
        {
            string dir = Directory.CreateTempSubdirectory("iis").FullName;
            // A null config leaves the folder empty, as on a machine with no IIS configuration.
            if (config != null)
            {
                File.WriteAllText(Path.Combine(dir, "applicationHost.config"), config);
            }
            return dir;
        }

        private static XElement Application(string dir, string site, string path)
        {
            // Single throws if the site is missing; SingleOrDefault gives null when no application
            // has that path, which the tests use to check absence.
            return XDocument.Load(Path.Combine(dir, "applicationHost.config")).Descendants("site")
                .Single(s => (string)s.Attribute("name") == site)
                .Elements("application").SingleOrDefault(a => (string)a.Attribute("path") == path);
        }

        [Fact]
        public void MakeIISApp_AddsThenRepointsAnApplication()
        {
            string dir = NewSiteFolder(TwoSites);

            // The program receives "Gestion", but the application is looked up as "/Gestion".
            Assert.Equal(0, RunProgram("MakeIISApp", dir, "Intranet", "Gestion", "/srv/gestion").ExitCode);
            Assert.Equal("/srv/gestion", (string)Application(dir, "Intranet", "/Gestion").Element("virtualDirectory").Attribute("physicalPath"));

            // Running again with the same site and application must still succeed.
            Assert.Equal(0, RunProgram("MakeIISApp", dir, "Intranet", "Gestion", "/srv/gestion2").ExitCode);
            var app = Application(dir, "Intranet", "/Gestion");
            // Single on the "/" virtual directory also fails if the second run added another root
            // directory instead of changing the existing one.
            Assert.Equal("/srv/gestion2", (string)app.Elements("virtualDirectory").Single(d => (string)d.Attribute("path") == "/").Attribute("physicalPath"));
        }

        [Fact]
        public void MakeIISApp_UnknownSiteFallsBackToTheFirstSite()
        {
            string dir = NewSiteFolder(TwoSites);

            // "Inconnu" matches no site, yet the exit code is still 0.
            Assert.Equal(0, RunProgram("MakeIISApp", dir, "Inconnu", "Stock", "/srv/stock").ExitCode);

            Assert.NotNull(Application(dir, "Default Web Site", "/Stock"));
            Assert.Null(Application(dir, "Intranet", "/Stock"));
        }

        [Fact]
        public void MakeIISApp_FailsWithExitCode1()
        {
            // Only two of the three arguments are given.
            var usage = RunProgram("MakeIISApp", NewSiteFolder(TwoSites), "Intranet", "Gestion");
            Assert.Equal(1, usage.ExitCode);
            Assert.Contains("Usage: MakeIISApp.exe SiteName AppName Path", usage.Output);

            // Without IIS's configuration nothing is written.
            string noIis = NewSiteFolder(null);
            Assert.Equal(1, RunProgram("MakeIISApp", noIis, "Intranet", "Gestion", "/srv/gestion").ExitCode);
            // GetFiles lists files only, so this proves no applicationHost.config was created.
            Assert.Empty(Directory.GetFiles(noIis));
        }

        [Fact]
        public void SetPublicPermission_WithoutArgumentPrintsUsage()
        {
            // No argument follows the program name.
            var run = RunProgram("SetPublicPermission", Path.GetTempPath());

            Assert.Equal(1, run.ExitCode);
            Assert.Contains("Usage: SetPublicPermission.exe Path", run.Output);
        }
    }
}
