/*
 * Opens the local SQLite database file and hands it to the repositories. The constructor first
 * opens a synchronous connection and creates any missing table for each type in Tables. Only then
 * does it open the asynchronous connection that Set and the repositories use for their reads and
 * writes.
 */
using MiniPOS.Entity;
using SQLite;
using System;
using System.IO;

namespace MiniPOS.Infrastructure
{
    /// <summary>
    /// The local database file, reached through one async and one sync connection; the tables of
    /// every entity are created when it is opened.
    /// </summary>
    public class DbContext
    {
        public const string DB_NAME = "dldpos.db";

        /// <summary>
        /// Read once in the constructor, so a new value affects only DbContext instances created
        /// after it is set.
        /// </summary>
        public static string LocalFilePath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public SQLiteAsyncConnection Database { get; }

        /// <summary>
        /// Besides table creation, GenericSqliteRepository.AddAsync uses this connection to look up
        /// the primary key mapping.
        /// </summary>
        public SQLiteConnection connection { get; }

        public DbContext()
        {
            var path = Path.Combine(LocalFilePath, DB_NAME);
            connection = new SQLiteConnection(path);
            connection.CreateTables(CreateFlags.None, Tables);
            Database = new SQLiteAsyncConnection(path);
        }

        public AsyncTableQuery<T> Set<T>() where T : new()
        {
            return Database.Table<T>();
        }

        static readonly Type[] Tables =
        {
            typeof(Category), typeof(Customer), typeof(Deposit), typeof(Operater), typeof(Order),
            typeof(OrderDetail), typeof(OrderPayment), typeof(Product), typeof(PurchaseOrder),
            typeof(PurchaseOrderDetail), typeof(Setting), typeof(StockBalance), typeof(Supplier),
            typeof(Tax), typeof(Unit), typeof(DataModel.UserProfile), typeof(DataModel.UnitConverter)
        };
    }
}
