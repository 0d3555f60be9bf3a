/*
 * Creates an IIS web application under a site, or repoints an existing one, from three
 * command-line arguments via Microsoft.Web.Administration's ServerManager. Main checks the
 * argument count, then CreateWebApplication finds the site, adds or updates the application, and
 * commits.
 */
using System;
using Microsoft.Web.Administration;

namespace ConsoleApplication1
{
    class Program
    {
        static void Main(string[] args)
        {
            // Assume failure so any exception, whose message is printed below, or a usage error
            // leaves exit code 1; only a committed change sets 0.
            Environment.ExitCode = 1;

            if (args.Length == 3)
            {
                CreateWebApplication(args[0], args[1], args[2]);
            }
            else
            {
                Console.WriteLine("Usage: MakeIISApp.exe SiteName AppName Path");
            }
        }

        static void CreateWebApplication(string SiteName, string AppName, string Path)
        {
            try
            {
                // Applications are keyed by path, so the name gets a leading slash; "Shop" becomes
                // "/Shop".
                AppName = "/" + AppName;
                ServerManager iisManager = new ServerManager();
                Site WebSite = iisManager.Sites[SiteName];
                if (WebSite == null)
                {
                    // An unknown site name falls back to the server's first site.
                    WebSite = iisManager.Sites[0];
                }
                Application webApp = WebSite.Applications[AppName];
                if (webApp == null)
                {
                    WebSite.Applications.Add(AppName, Path);
                }
                else
                {
                    VirtualDirectory rootDir = webApp.VirtualDirectories["/"];
                    // An existing application without a root virtual directory gets one added at
                    // Path.
                    if (rootDir != null)
                    {
                        rootDir.PhysicalPath = Path;
                    }
                    else
                    {
                        webApp.VirtualDirectories.Add("/", Path);
                    }
                }
                // Edits stay in memory until this call, so an earlier exception writes nothing.
                iisManager.CommitChanges();
                Environment.ExitCode = 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
