/*
 * Uninstalls an installed app package named in a manifest file, then deletes a package metadata
 * folder. Main reads the Identity Name from the XML path given as its only argument and matches it
 * against installed packages to get the full name. It starts the removal while keeping app data,
 * blocks until it completes, prints the status, then calls ForceDeleteDirectory. Any exception
 * prints its message to standard error and exits with -1.
 */
using Windows.ApplicationModel.Core;
using Windows.Management.Deployment;
using Windows.Foundation;
using System.IO;
using System.Xml;
using System.Threading;
using System;
using System.Collections.Generic;

class RemoveApp
{
        /// <summary>
        /// Walks the tree with an explicit stack, clearing Hidden, Archive and ReadOnly on each
        /// directory and file and deleting every file, so the final recursive Delete only has empty
        /// folders left and is not stopped by read-only entries.
        /// </summary>
        public static void ForceDeleteDirectory(string path)
        {
            var directory = new DirectoryInfo(path);
            var dirs = new Stack<DirectoryInfo>();
            dirs.Push(directory);
            while (dirs.Count > 0)
            {
                var dir = dirs.Pop();
                dir.Attributes = dir.Attributes & ~(FileAttributes.Hidden | FileAttributes.Archive | FileAttributes.ReadOnly);
                foreach (var subdir in dir.GetDirectories())
                {
                    dirs.Push(subdir);
                }
                foreach (var file in dir.GetFiles())
                {
                    file.Attributes = file.Attributes & ~(FileAttributes.Hidden | FileAttributes.Archive | FileAttributes.ReadOnly);
                    file.Delete();
                }
            }
            directory.Delete(true);
        }
       
        public static void Main(string[] args)
    {
            // Any other argument count returns with no output and exit code 0.
            if (args.Length != 1) { return; }

            try {
       var packageManager = new PackageManager();

                XmlDocument doc = new XmlDocument();
                doc.Load(args[0]);
                // local-name() matches an Identity element in any XML namespace, and the first
                // match supplies Name.
                string packageName = doc.DocumentElement.SelectSingleNode("//*[local-name()='Identity']").Attributes["Name"].Value;

                var packs = packageManager.FindPackagesForUser("");
                string packageFullName = "";

                foreach (var p in packs)
                {
                    if (p.Id.Name == packageName)
                    {
                        packageFullName = p.Id.FullName;
                        break;
                    }
                }

                if (packageFullName == "")
                {
                    throw new Exception("Could not find package full name, is package installed?");
                }

				var op = packageManager.RemovePackageAsync(packageFullName, RemovalOptions.PreserveApplicationData);
				
				ManualResetEvent opCompletedEvent = new ManualResetEvent(false);
                op.Completed = (depProgress, status) => {opCompletedEvent.Set();};
                // If removal finished before the handler was attached, the wait is skipped.
                if (op.Status == AsyncStatus.Started)
                {
                    opCompletedEvent.WaitOne();
                }

                System.Console.WriteLine(op.Status);
                if (op.Status == AsyncStatus.Error)
                {
                    var deploymentResult = op.GetResults();
                    throw new Exception(deploymentResult.ErrorText);
                }

                // The path is relative to the current working directory.
                ForceDeleteDirectory(".\\microsoft.system.package.metadata");

                System.Environment.Exit(0);
            } catch (Exception e) {
                System.Console.Error.WriteLine(e.Message);
                System.Environment.Exit(-1);
            }
    }
}
