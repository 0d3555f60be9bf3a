/*
 * Grants the Everyone group full control of the folder given as the first argument, and any
 * further arguments are ignored. The grant reaches the folder's subfolders and files. Exit code 0
 * is set only once the rule is written. Any failure prints its message and leaves the exit code at
 * 1.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ConsoleApplication1
{
    class Program
    {
        static void Main(string[] args)
        {
            Environment.ExitCode = 1;
            if (args.Length > 0)
            {
                SetPublicFolderPermission(args[0]);
                return;
            }

            Console.WriteLine("Usage: SetPublicPermission.exe Path");

        }

        static private void SetPublicFolderPermission(string FolderPath)
        {
            try
            {
                DirectorySecurity dSecurity = Directory.GetAccessControl(FolderPath);
                // Everyone is looked up by its well-known SID and then translated to the account
                // name that the access rule takes.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                NTAccount everyoneAccount = (NTAccount)everyone.Translate(typeof(NTAccount));

                // ContainerInherit with ObjectInherit and PropagationFlags.None make the rule
                // cover the folder, its subfolders and its files.
                dSecurity.AddAccessRule(new FileSystemAccessRule(everyoneAccount, FileSystemRights.FullControl, 
                                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, 
                                        PropagationFlags.None,
                                        AccessControlType.Allow));
                DirectoryInfo dinfo = new DirectoryInfo(FolderPath);
                // Nothing on disk changes before this call, so an exception earlier leaves the
                // folder's permissions as they were.
                dinfo.SetAccessControl(dSecurity);
                dinfo.Refresh();
                Environment.ExitCode = 0;

            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

    }
}
