using System.Threading.Tasks;

namespace MiniPOS.Interfaces
{
    public interface IBackupRestore
    {
        /// <summary>
        /// Copies the database dbName to a backup named backupName.
        /// </summary>
        Task<bool> BackupDb(string backupName, string dbName);
    }
}
