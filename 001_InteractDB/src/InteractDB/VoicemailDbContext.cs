using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Strings {
    /// <summary>
    /// A single shared context over one SQLite file. Every method locks _LockObject, because a
    /// DbContext must not be used by two threads at once.
    /// </summary>
    internal class VoicemailDbContext : DbContext {
        // For new SQLite based DB
        private const string VOICEMAIL_DEBUG_DB_PREFIX = "VoicemailDebugDB*";
        private const string VOICEMAIL_DB_FILENAME = "Voicemails.db";
        private const string VOICEMAIL_DEBUG_DB_FILENAME = "DebugVoicemails.db";
        private readonly string mLocalVoicemailDatabaseFilename;
        private readonly bool isDebugMode;

        /// <summary>
        /// This instance is built when the type is initialised, which creates the directory and
        /// migrates the database. If that fails, every later use of the type throws
        /// TypeInitializationException.
        /// </summary>
        internal static readonly VoicemailDbContext Instance = new VoicemailDbContext();
        private static bool isDBMigrated = false;

        /// <summary>
        /// Voicemail data set for New voicemails
        /// </summary>
        private DbSet<Fensatix.Interact.Server.InboundVoicemail> InboundVoicemails { get; set; }
        private DbSet<Fensatix.Interact.Server.AudioData> AudioDatas { get; set; }

        /// <summary>
        /// Identifies the current logged in serverguid value
        /// </summary>
        public string ServerGuid { get; internal set; }
        private readonly Object _LockObject = new Object();

        public VoicemailDbContext() {
            try {
                // Create dir if it doesn't exist
                String dir = Fensatix.Interact.Server.VoicemailManager.GetOrCreateVoicemailDirectory().FullName;
                // Picks "DebugVoicemails.db" when a debug marker exists and "Voicemails.db"
                // otherwise. The choice is fixed for the life of the process, because Instance is
                // built once.
                isDebugMode = IsDebugFileExists(dir);

                if(!isDebugMode) {
                    mLocalVoicemailDatabaseFilename = Path.Combine(dir, VOICEMAIL_DB_FILENAME);
                }
                else {
                    mLocalVoicemailDatabaseFilename = Path.Combine(dir, VOICEMAIL_DEBUG_DB_FILENAME);
                }

                //Always call migrate to create a new DB with required tables.
                Database.Migrate();
            }
            catch (Exception e) {
                Fensatix.Utility.Trace.Instance.TraceError("Exception while opening database:" + e.Message + "\n", e);
                throw e;
            }
        }

        /// <summary>
        /// EF Core calls this on the first use of Database, so the file name must be set before
        /// Migrate runs in the constructor.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) {
            try {
                SqliteConnectionStringBuilder connectionStringBuilder = new SqliteConnectionStringBuilder();
                connectionStringBuilder.DataSource = mLocalVoicemailDatabaseFilename;

                SqliteConnection connection = new SqliteConnection(connectionStringBuilder.ToString());
                connection = AttachEventHandler(connection);

                optionsBuilder.UseSqlite(connection);
            }
            catch (Exception e) {
                Fensatix.Utility.Trace.Instance.TraceError("Exception while configuring database:" + e.Message + "\n", e);
                throw e;
            }
        }
        private SqliteConnection AttachEventHandler(SqliteConnection connection) {
            try {
                // The debug database keeps SQLite's default journal mode.
                if(isDebugMode) {
                    // do not perform any pragma settings for performance
                    return connection;
                }

                connection.StateChange += (sender, e) => {
                    if(e.CurrentState != System.Data.ConnectionState.Open)
                        return;

                    // Use WAL to improve DB performance
                    using(var command = connection.CreateCommand()) {
                        // WAL mode persists in the database file, and issuing it again on each
                        // open keeps it set.
                        command.CommandText = $"PRAGMA journal_mode={TableNames.GetJournalMode()};";
                        command.ExecuteNonQuery();
                    }
                };
                return connection;
            }
            catch(Exception e) {
                Fensatix.Utility.Trace.Instance.TraceError("Exception while attaching write ahead log in SQLite:" + e.Message + "\n", e);
                throw e;
            }
        }

        /// <summary>
        /// Get the list of voicemail which is available on local storage
        /// </summary>
        /// <returns></returns>
        internal List<Fensatix.Interact.Server.InboundVoicemail> GetInboundVoicemailsForServer() {
            lock(_LockObject) {
                // ToList loads every row and filters in memory, so rows of other servers are read
                // and then discarded. A null ServerGuid matches the rows whose _ServerGuid is
                // null.
                return InboundVoicemails.ToList().FindAll(p => p._ServerGuid == ServerGuid);
            }
        }

        internal List<Fensatix.Interact.Server.AudioData> GetAudioDatasForServer() {
            lock(_LockObject) {
                return AudioDatas.ToList().FindAll(p => p._ServerGuid == ServerGuid);
            }
        }

        /// <summary>
        /// Add the audio data to DB directly
        /// </summary>
        /// <param name="insert"></param>
        internal void AddAudioData(Fensatix.Interact.Server.AudioData insert) {
            // The trace runs before the null check, so a null argument is still logged, with an
            // empty file name.
            Fensatix.Utility.Trace.Instance.TraceInformation("AddLocalVoiceemailAudio():  FILE Name:" + insert?._Filename + " ServerID:" + ServerGuid);

            if(insert == null)
                return;

            // Stamps the current server on the row so the per-server queries find it. A row added
            // before ServerGuid is set gets null.
            insert._ServerGuid = ServerGuid;
            lock(_LockObject) {
                //Insert the data to DB
                Add(insert);

                //Commit the changes
                SaveChangesLocked();
            }
        }

        /// <summary>
        /// Adds the new voicemail to local DB to preserve the FileName, GUID, serverid mapping
        /// </summary>
        /// <param name="insert"></param>
        internal void AddInboundVoicemail(Fensatix.Interact.Server.InboundVoicemail insert) {
            Fensatix.Utility.Trace.Instance.TraceInformation("AddLocalVoiceemail():  DB Add id:" + insert?._BlobId + " ServerID:" + ServerGuid);

            if(insert == null)
                return;

            insert._ServerGuid = ServerGuid;
            lock(_LockObject) {
                //Insert the data to DB
                Add(insert);

                //Commit the changes
                SaveChangesLocked();
            }
        }

        /// <summary>
        /// Save the changes by writing to SQlite table
        /// </summary>
        internal void SaveChangesLocked() {
            // C# locks are re-entrant, so the add and remove methods can call this while they
            // already hold the lock.
            lock(_LockObject) {
                //Commit the changes
                SaveChanges();
            }
        }

        private bool IsDebugFileExists(string dir) {
            DirectoryInfo localPath = new DirectoryInfo(dir);
            // The pattern is a file-name wildcard: both "VoicemailDebugDB.txt" and
            // "VoicemailDebugDB" match.
            return localPath.GetFiles(VOICEMAIL_DEBUG_DB_PREFIX).Length > 0;
        }

        /// <summary>
        /// Find the requested audio blob from DB and return if found
        /// </summary>
        /// <param name="audioDataId"></param>
        /// <returns></returns>
        internal Fensatix.Interact.Server.AudioData FindAudioData(long audioDataId) {
            lock(_LockObject) {
                // SingleOrDefault throws if two rows match. Because _Id is the primary key, at
                // most one row can.
                return AudioDatas.SingleOrDefault(p => p._Id == audioDataId && p._ServerGuid == this.ServerGuid);
            }
        }

        /// <summary>
        /// Removes the object from the local DB
        /// </summary>
        /// <param name="modified"></param>
        internal void RemoveEntity(object modified) {
            // The removal is written at once, together with any other changes pending in the
            // shared context.
            lock(_LockObject) {
                //Remove the data from DB
                Remove(modified);

                //Commit the changes
                SaveChangesLocked();
            }
        }
    }
}
