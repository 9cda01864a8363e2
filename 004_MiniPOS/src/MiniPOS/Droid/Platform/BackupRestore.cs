using System;
using System.IO;
using System.Threading.Tasks;
using MiniPOS.Droid.Platform;
using MiniPOS.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(BackupRestore))]
namespace MiniPOS.Droid.Platform
{
    /// <summary>
    /// Copies the database file to a backup beside it in the app's files folder.
    /// </summary>
    public class BackupRestore : IBackupRestore
    {
        public Task<bool> BackupDb(string backupName, string dbName)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var db = Path.Combine(folder, dbName);
            if (!File.Exists(db))
            {
                return Task.FromResult(false);
            }
            File.Copy(db, Path.Combine(folder, backupName), true);
            return Task.FromResult(true);
        }
    }
}
