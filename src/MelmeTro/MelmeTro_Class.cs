/*
 * Implements the product-upgrade actions interface. Init records the managed object name and the
 * old application path, sets the shared full-version flag and calls MigrateSettings. The other
 * members return null or false, or do nothing.
 */
using SQLCRLib.ServerSessions.Version1;

namespace MelmeTro
{
    /// <summary>
    /// Actions performed when the product is upgraded
    /// </summary>
    public class MelmeTro_Class : sessioninterfaces.INCMProductUpgrageActions
    {
        private string oldAppPath;
        private string managedObjectName;
        private string newRepositoryPath;
        private CTaskInfo oldTaskInfo;
        private CTaskInfo newTaskInfo;

        public void Init(string MOName, string oldAppPath)
        {
            // This is the same global flag that CmdLineParser.SetParam reads before applying
            // -storeOn, -storeMonths and -SaveToDB.
            SQLCRLib.Globals.m_bFullVersion = true;
            // Trailing backslashes are removed, so "C:\App\\" becomes "C:\App". A null oldAppPath
            // throws here, outside the try block.
            this.oldAppPath = oldAppPath.TrimEnd(new char[] { '\\' });
            managedObjectName = MOName;
            // Any exception from MigrateSettings is swallowed, so Init still returns normally.
            try
            {
                MigrateSettings();
            }
            catch
            {
            }
        }

        public string OldRepositaryPath
        {
            get { return null; }
        }

        public bool NeedToAskUserAboutDumpCopying
        {
            get { return false; }
        }

        public void PerformCopyDumpsAndExtensions(string from_, string to_)
        {
        }

        public void StoreNewRepositoryPathAndMoveProfile(string newRepos)
        {
        }

        private void MigrateSettings()
        {
        }

        public void PerformInstallAction()
        {
        }
    }
}
