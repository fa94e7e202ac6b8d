// Stand-in for Windows' package manager, which these machines lack. The packages installed for
// the current user are the sub-folders of the folder named by the environment variable
// WINDOWSAPPS, each named by its package full name (Name_Version_Architecture_ResourceId_PublisherId);
// removing a package deletes its folder, and its application data, kept elsewhere, stays.
using System;
using System.Collections.Generic;
using System.IO;
using Windows.Foundation;

namespace Windows.ApplicationModel.Core
{
}

namespace Windows.Foundation
{
    public enum AsyncStatus { Started, Completed, Error }
}

namespace Windows.Management.Deployment
{
    public enum RemovalOptions { PreserveApplicationData }

    public class PackageId
    {
        public string Name;
        public string FullName;
    }

    public class Package
    {
        public PackageId Id;
    }

    public class DeploymentResult
    {
        public string ErrorText;
    }

    public class DeploymentOperation
    {
        public AsyncStatus Status = AsyncStatus.Completed;
        internal DeploymentResult Result = new DeploymentResult();

        // The removal has finished before the operation is handed out, so the handler is called at once.
        public Action<DeploymentOperation, AsyncStatus> Completed
        {
            set { value(this, Status); }
        }

        public DeploymentResult GetResults()
        {
            return Result;
        }
    }

    public class PackageManager
    {
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId)
        {
            var packs = new List<Package>();
            foreach (var dir in Directory.GetDirectories(Environment.GetEnvironmentVariable("WINDOWSAPPS")))
            {
                string fullName = Path.GetFileName(dir);
                packs.Add(new Package { Id = new PackageId { Name = fullName.Split('_')[0], FullName = fullName } });
            }
            return packs;
        }

        public DeploymentOperation RemovePackageAsync(string packageFullName, RemovalOptions removalOptions)
        {
            var op = new DeploymentOperation();
            try
            {
                Directory.Delete(Path.Combine(Environment.GetEnvironmentVariable("WINDOWSAPPS"), packageFullName), true);
            }
            catch (Exception e)
            {
                op.Status = AsyncStatus.Error;
                op.Result.ErrorText = e.Message;
            }
            return op;
        }
    }
}
