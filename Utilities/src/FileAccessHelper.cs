using System;
using System.IO;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Utilities
{
    public static class FileAccessHelper
    {
        /// <summary>
        /// Tests writability by actually creating a file, so any failure, permission-related or
        /// not, is reported as false.
        /// </summary>
        public static bool CanWriteToDirectory(string directoryPath)
        {
			// The random name avoids overwriting an existing file, and DeleteOnClose removes the
			// probe file when the stream is disposed.
			try
			{
                // Construct the full file path in the directory
                string filePath = Path.Combine(directoryPath, Path.GetRandomFileName());

                // Try creating a file in the directory
                using (FileStream fs = File.Create(filePath, 1, FileOptions.DeleteOnClose))
                {
                    // If file creating, the directory is writable
                    // Deleting the file after creation
                    return true;
                }
            }
			catch (UnauthorizedAccessException)
			{
				// No permission to write in this directory
				return false;
			}
			catch (Exception)
			{
				// An error occurred, but it's not recognized as permission related
				return false;
			}
        }

        /// <summary>
        /// Opens the file twice, once per access mode. FileMode.Open throws when the file is
        /// missing, and a lock held elsewhere also throws, so both cases come back as false.
        /// </summary>
        public static bool HasFileReadWriteAccess(string filePath)
        {
            return CanReadFile(filePath) && CanWriteFile(filePath);
        }

        private static bool CanReadFile(string filePath)
        {
            try
            {
                using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    return fileStream.CanRead;
                }
            }
            catch
            {
                return false;
            }
        }

        private static bool CanWriteFile(string filePath)
        {
            try
            {
                using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Write))
                {
                    return fileStream.CanWrite;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Grants the Everyone group (WorldSid) full control on this single file; no inheritance
        /// flags are set, since a file has no children. Failures are only logged, so callers cannot
        /// tell whether it worked.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public static void GrantFullAccessToFileInWindows(string filePath)
        {
            try
            {
                var fileInfo = new FileInfo(filePath);

                // Ensure the file is not read-only
                if (fileInfo.IsReadOnly)
                {
                    // The read-only attribute is separate from the ACL and would still block
                    // writes after full control is granted.
                    fileInfo.IsReadOnly = false;
                }

                // Get the current access control for the file
                var fileSecurity = fileInfo.GetAccessControl();

                // Create a new access rule that grants full control to everyone
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                FileSystemAccessRule accessRule = new FileSystemAccessRule(
                    sid,
                    FileSystemRights.FullControl,
                    InheritanceFlags.None,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow);


                // Add the access rule to the file's security
                fileSecurity.SetAccessRule(accessRule);

                // Set the updated access control back to the file
                fileInfo.SetAccessControl(fileSecurity);

                PredictionLogger.Information($"Granted full access to file: {filePath}");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Failed to grant access to file: {filePath}");
            }
        }
    }
}
