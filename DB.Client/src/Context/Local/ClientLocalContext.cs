/*
 * Maps the local client entities onto local.db in the user's non-roaming application-data folder
 * through EF Core, in the same way as the roaming context. The constructor builds the converters
 * and then ensures the database exists. OnModelCreating maps the Acl, Account and LocalSetting
 * tables, while Workspace and LocalReplica get no Setup call in it.
 */
using System;
using DB.Data;
using DB.Data.Connection;
using BelnoZo.Branding;
using DaldeNor;
using DB.Client.Entity.Local;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.IO;
using Encryption;

namespace DB.Client.Context.Local
{
    public class ClientLocalContext : BraberiaContext
    {
        #region ValueConverters
        /// <summary>
        /// Writes a date as Unix time in text; reading an empty or non-numeric cell throws from
        /// Double.Parse.
        /// </summary>
        private readonly ValueConverter<DateTime, string> dateTimeTimeStampTxtConverter;
        private readonly ValueConverter<DateTime?, string> nullableDateTimeTimeStampTxtConverter;
        private readonly ValueConverter<String, String> encryptionConverter;
        #endregion

        #region constructor
        /// <summary>
        /// Uses LocalApplicationData rather than ApplicationData, so local.db sits under the
        /// machine-local folder while roaming.db sits under the roaming one.
        /// </summary>
        private static string LocalDatabaseLocation => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), //Get the local AppData aka user preferences
            BrandSettings.AppName, "local.db");

        static SqliteInfo LocalSqliteInfo => new SqliteInfo(LocalDatabaseLocation);

        public ClientLocalContext(SqliteInfo databaseInfo)
            : base(databaseInfo) {
            dateTimeTimeStampTxtConverter = new ValueConverter<DateTime, string>(
                v => UnixTimeStamp.DateTimeToUnixTime(v).ToString(),
                v => UnixTimeStamp.UnixTimeToDateTime(Double.Parse(v)));

            nullableDateTimeTimeStampTxtConverter = new ValueConverter<DateTime?, string>(
                v => NullableDateTimeToUnixTimeConverter(v),
                v => NullableUnixTimeToDateTimeConverter(v));

            encryptionConverter = new ValueConverter<string, string>(
                v => Crypter.encryptWithOSCredential(v),
                v => Crypter.decryptWithOSCredential(v));
            // Last step, after the converter fields are assigned, since OnModelCreating reads
            // them.
            ClientDatabase.EnsureCreated(this, databaseInfo);
        }

        public string NullableDateTimeToUnixTimeConverter(DateTime? dt) {
            if(!dt.HasValue) return null;
            return UnixTimeStamp.DateTimeToUnixTime(dt.Value).ToString();
        }

        /// <summary>
        /// Null or empty text reads as null; any other text must be numeric.
        /// </summary>
        public DateTime? NullableUnixTimeToDateTimeConverter(string dt) {
            if(string.IsNullOrEmpty(dt)) return null;
            return UnixTimeStamp.UnixTimeToDateTime(Double.Parse(dt));
        }
        #endregion

        /// <summary>
        /// Chains to the default local.db location.
        /// </summary>
        public ClientLocalContext()
            : this(LocalSqliteInfo) { }

        #region DbSets
        public DbSet<Account> Accounts { get; set; }
        public DbSet<Workspace> Workspaces { get; set; }
        public DbSet<Acl> Acls { get; set; }
        public DbSet<LocalReplica> LocalReplicas { get; set; }
        public DbSet<LocalSetting> LocalSettings { get; set; }
        #endregion

        #region OnModelCreating
        protected override void OnModelCreating(ModelBuilder modelBuilder) {
            SetupAcl(modelBuilder);
            SetupAccount(modelBuilder);
            SetupLocalSettings(modelBuilder);

            base.OnModelCreating(modelBuilder);
        }

        private void SetupAcl(ModelBuilder modelBuilder) {
            modelBuilder.Entity<Acl>().ToTable("acl");
            // The roaming context maps the same property to a column named CreationDstamp; here
            // the column is LocalCreationDstamp.
            modelBuilder.Entity<Acl>().Property(w => w.CreationDstamp).HasColumnName("LocalCreationDstamp")
                .HasConversion(dateTimeTimeStampTxtConverter);
        }

        private void SetupAccount(ModelBuilder modelBuilder) {
            modelBuilder.Entity<Account>().ToTable("account");
            modelBuilder.Entity<Account>().Property(a => a.LocalCreationDstamp).HasColumnName("LocalCreationDstamp")
                .HasConversion(dateTimeTimeStampTxtConverter);
        }

        private void SetupLocalSettings(ModelBuilder modelBuilder) {
            modelBuilder.Entity<LocalSetting>().ToTable("localSetting");
            // Nullable creation stamp: a null date is stored as a null cell, and a null or empty
            // cell reads back as null.
            modelBuilder.Entity<LocalSetting>().Property(a => a.CreationDstamp).HasColumnName("CreationDstamp")
                .HasConversion(nullableDateTimeTimeStampTxtConverter);
        }
        #endregion
    }
}
