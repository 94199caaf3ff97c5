/*
 * Maps the roaming client entities onto a SQLite file in the user's roaming application-data
 * folder through EF Core. The constructor builds value converters that store dates and booleans as
 * text, then makes sure the database exists. OnModelCreating later attaches those converters to
 * specific columns. Dates are stored in two text forms: en-US month/day/year strings, which are
 * read back by a chain of fallback parsers, and Unix time stamps written as numbers in text.
 */
using System;
using DB.Data;
using DB.Data.Connection;
using BelnoZo.Branding;
using DaldeNor;
using DB.Client.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.IO;
using System.Globalization;

namespace DB.Client.Context
{
    public class ClientRoamingContext : BraberiaContext
    {
        #region ValueConverters

        /// <summary>
        /// Stores false as the text False and true as True.
        /// </summary>
        private readonly BoolToStringConverter boolConverter;
        /// <summary>
        /// Writes dates as en-US month/day/year text with a two-digit 12-hour clock and AM/PM;
        /// reading tries several formats in turn, as in DateTimeParse.
        /// </summary>
        private readonly ValueConverter<DateTime?, string> dateTimeTimeConverter;
        /// <summary>
        /// Non-nullable: a date is written as its Unix time in text and read back through
        /// Double.Parse, so an empty or non-numeric cell throws on read.
        /// </summary>
        private readonly ValueConverter<DateTime, string> dateTimeTimeStampTxtConverter;
        private readonly ValueConverter<DateTime?, string> dateTimeStringTxtConverter;
        /// <summary>
        /// Uses the same Unix-time text form as the field above, but a null date maps to a null
        /// cell, and a null or empty cell reads back as null.
        /// </summary>
        private readonly ValueConverter<DateTime?, string> nullableDateTimeTimeStampTxtConverter;

        #endregion

        #region constructor

        /// <summary>
        /// Expression-bodied, so the path is rebuilt on each read: the roaming application-data
        /// folder, then the brand's app name, then roaming.db.
        /// </summary>
        private static string RoamingDatabaseLocation => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            BrandSettings.AppName, "roaming.db");

        static SqliteInfo RoamingSqliteInfo => new SqliteInfo(RoamingDatabaseLocation);

        public ClientRoamingContext(SqliteInfo databaseInfo)
            : base(databaseInfo) {
            boolConverter = new BoolToStringConverter("False", "True");

            dateTimeTimeConverter = new ValueConverter<DateTime?, string>(
                v => StringTimeParse(v),
                v => DateTimeParse(v));

            dateTimeTimeStampTxtConverter = new ValueConverter<DateTime, string>(
                v => UnixTimeStamp.DateTimeToUnixTime(v).ToString(),
                v => UnixTimeStamp.UnixTimeToDateTime(Double.Parse(v)));

            dateTimeStringTxtConverter = new ValueConverter<DateTime?, string>(
                v => SafeDateTimeString(v.Value),
                v => SafeDateTime(v));

            nullableDateTimeTimeStampTxtConverter = new ValueConverter<DateTime?, string>(
                v => NullableDateTimeToUnixTimeConverter(v),
                v => NullableUnixTimeToDateTimeConverter(v));

            // Comes last, so every converter field is already set when OnModelCreating reads them
            // to build the model.
            ClientDatabase.EnsureCreated(this, databaseInfo);
        }

        public string NullableDateTimeToUnixTimeConverter(DateTime? dt) {
            if(!dt.HasValue) return null;
            return UnixTimeStamp.DateTimeToUnixTime(dt.Value).ToString();
        }

        /// <summary>
        /// Null and empty text both give null; any other text must parse as a number or
        /// Double.Parse throws.
        /// </summary>
        public DateTime? NullableUnixTimeToDateTimeConverter(string dt) {
            if(string.IsNullOrEmpty(dt)) return null;
            return UnixTimeStamp.UnixTimeToDateTime(Double.Parse(dt));
        }

        /// <summary>
        /// Tries four readings in order and returns the first that works, or null when all fail.
        /// The first two exact patterns cover a one-digit hour such as 3:05:00 PM and the two-digit
        /// form that StringTimeParse writes, such as 03:05:00 PM. Other text then goes through
        /// culture-dependent TryParse, and a plain number is taken as Unix time. Empty text fails
        /// all four, so it reads as null.
        /// </summary>
        private DateTime? DateTimeParse(string value) {
            DateTime newValueDateTime;
            //try the "FormatExact" instead... this is for locales that switch the date order
            try {
                string format = "MM/dd/yyyy h:mm:ss tt";
                return DateTime.ParseExact(value, format, new CultureInfo("en-US"));
            } catch { }

            try {
                string format = "MM/dd/yyyy hh:mm:ss tt";
                return DateTime.ParseExact(value, format, new CultureInfo("en-US"));
            } catch { }

            if(DateTime.TryParse(value, out newValueDateTime)) {
                return newValueDateTime;
            }

            // Last resort: text that is a plain number is read as Unix time; anything else throws
            // here and falls through to null.
            try {
                return UnixTimeStamp.UnixTimeToDateTime(Double.Parse(value));
            } catch { }

            return null;
        }

        /// <summary>
        /// Writing counterpart of DateTimeParse: the hour always has two digits, so its output fits
        /// the second exact pattern there.
        /// </summary>
        private string StringTimeParse(DateTime? dt) {
            string format = "MM/dd/yyyy hh:mm:ss tt";

            // Null becomes empty text, which DateTimeParse reads back as null.
            if(dt == null) return "";

            return dt
             .Value.ToString(format, new System.Globalization.CultureInfo("en-US"));
        }

        /// <summary>
        /// Tries a culture-dependent date first, then a Unix time number, and returns null when
        /// neither parses.
        /// </summary>
        private DateTime? SafeDateTime(string dt) {
            if(DateTime.TryParse(dt, out DateTime dtResult)) {
                return dtResult;
            }

            try {
                return UnixTimeStamp.UnixTimeToDateTime(Double.Parse(dt));
            } catch(Exception) {
                return null;
            }
        }

        /// <summary>
        /// DateTime.MinValue is written as empty text instead of its Unix time; every other date is
        /// written as its Unix time in text.
        /// </summary>
        private string SafeDateTimeString(DateTime dt) {
            var empty = DateTime.MinValue;
            if(empty.Equals(dt)) {
                return "";
            }

            return UnixTimeStamp.DateTimeToUnixTime(dt).ToString();
        }

        #endregion


        /// <summary>
        /// Uses the default roaming path from RoamingSqliteInfo.
        /// </summary>
        public ClientRoamingContext()
            : this(RoamingSqliteInfo) { }

        #region DbSets
        public DbSet<Account> Accounts { get; set; }
        public DbSet<Workspace> Workspaces { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<Acl> Acls { get; set; }
        public DbSet<Permission> Permissions { get; set; }
        public DbSet<UserIgnore> UserIgnores { get; set; }
        public DbSet<LocalReplica> LocalReplicas { get; set; }
        #endregion

        #region OnModelCreating
        /// <summary>
        /// Only Account, LocalReplica, Workspace, Acl and Setting get explicit mapping here, and
        /// the base implementation runs after them.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder) {
            SetupAccount(modelBuilder);
            SetupLocalReplica(modelBuilder);
            SetupWorkspace(modelBuilder);
            SetupAcl(modelBuilder);
            SetupSettings(modelBuilder);
            base.OnModelCreating(modelBuilder);
        }

        private void SetupAccount(ModelBuilder modelBuilder) {
            modelBuilder.Entity<Account>().ToTable("account");
            // The three flags are stored as False/True text through boolConverter.
            modelBuilder.Entity<Account>().Property(a => a.Trial).HasColumnName("Trial")
                .HasConversion(boolConverter);
            modelBuilder.Entity<Account>().Property(a => a.Confirmed).HasColumnName("Confirmed")
                .HasConversion(boolConverter);
            modelBuilder.Entity<Account>().Property(a => a.AllowRememberPassword).HasColumnName("AllowRememberPassword")
                .HasConversion(boolConverter);
            // Expiry dates use the month/day/year text form.
            modelBuilder.Entity<Account>().Property(a => a.ConfirmationExpiryDStamp).HasColumnName("ConfirmationExpiryDStamp")
                .HasConversion(dateTimeTimeConverter);
            modelBuilder.Entity<Account>().Property(a => a.PasswordExpiryDstamp).HasColumnName("PasswordExpiryDstamp")
                 .HasConversion(dateTimeTimeConverter);
            // The property is TrialExpiryDate, but the column is named TrialExpiryDstamp.
            modelBuilder.Entity<Account>().Property(a => a.TrialExpiryDate).HasColumnName("TrialExpiryDstamp")
                .HasConversion(dateTimeTimeConverter);
            // Creation stamps here are non-nullable Unix-time text.
            modelBuilder.Entity<Account>().Property(a => a.CreationDstamp).HasColumnName("CreationDstamp")
                .HasConversion(dateTimeTimeStampTxtConverter);
        }

        private void SetupLocalReplica(ModelBuilder modelBuilder) {
            modelBuilder.Entity<LocalReplica>().ToTable("localreplica");
            modelBuilder.Entity<LocalReplica>().Property(lr => lr.CreationDstamp).HasColumnName("CreationDstamp")
                .HasConversion(dateTimeTimeStampTxtConverter);
        }

        private void SetupWorkspace(ModelBuilder modelBuilder) {
            modelBuilder.Entity<Workspace>().ToTable("workspace");
            modelBuilder.Entity<Workspace>().Property(w => w.CreationDstamp).HasColumnName("CreationDstamp")
                .HasConversion(dateTimeTimeStampTxtConverter);
        }

        private void SetupAcl(ModelBuilder modelBuilder) {
            modelBuilder.Entity<Acl>().ToTable("acl");
            modelBuilder.Entity<Acl>().Property(w => w.CreationDstamp).HasColumnName("CreationDstamp")
                .HasConversion(dateTimeTimeStampTxtConverter);
        }
        private void SetupSettings(ModelBuilder modelBuilder) {
            modelBuilder.Entity<Setting>().ToTable("setting");
            // Unlike the other creation stamps, a Setting's stamp may be null; a null date is
            // stored as a null cell.
            modelBuilder.Entity<Setting>().Property(a => a.CreationDstamp).HasColumnName("CreationDstamp")
                .HasConversion(nullableDateTimeTimeStampTxtConverter);
        }
        #endregion
    }
}
