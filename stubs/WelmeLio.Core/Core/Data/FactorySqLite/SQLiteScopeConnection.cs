// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Threading;
using Microsoft.Data.Sqlite;
using WelmeLio.Core.Data.Persistance.AdoDotNet.Contract;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace WelmeLio.Core.Data.FactorySqLite
{
    /// <summary>
    /// A connection to one SQLite file. A Monitor owned by the entering thread guards it: the outermost scope of a
    /// thread takes it and runs BEGIN IMMEDIATE, nested scopes only count, and leaving the outermost scope commits
    /// and lets the next thread in. Scopes must be left on the thread that entered them (iterators that yield inside
    /// a scope keep the lock until they are finished or disposed). Other connections to the file (Clone) wait for
    /// SQLite's write lock up to the busy timeout.
    /// </summary>
    public class SQLiteScopeConnection : IScopeConnection
    {
        private const int BusyTimeoutSeconds = 30;

        private readonly object _sync = new object();
        private readonly string _fileName;
        private SqliteConnection _connection;
        private int _depth;
        private long _changesCleaned;

        private SQLiteScopeConnection(string fileName, SqliteOpenMode mode)
        {
            _fileName = fileName;

            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = fileName,
                Mode = mode,
                Pooling = false, // release the file when disposed
                DefaultTimeout = BusyTimeoutSeconds
            };

            _connection = new SqliteConnection(builder.ToString());
            try
            {
                _connection.Open();
                Run("PRAGMA busy_timeout = " + BusyTimeoutSeconds * 1000);
            }
            catch
            {
                _connection.Dispose();
                throw;
            }
        }

        /// <summary>Creates a new database file; the file must not exist yet.</summary>
        public static SQLiteScopeConnection CreateDataBase(string fileName)
        {
            if (File.Exists(fileName))
                throw new IOException("The database file already exists: " + fileName);

            return new SQLiteScopeConnection(fileName, SqliteOpenMode.ReadWriteCreate);
        }

        /// <summary>Opens an existing database file.</summary>
        public static SQLiteScopeConnection OpenDataBase(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("The database file does not exist.", fileName);

            return new SQLiteScopeConnection(fileName, SqliteOpenMode.ReadWrite);
        }

        public IDataFactory Factory => SQLiteFactory.Instance;

        public IScopeInstance EnterUpdate()
        {
            Monitor.Enter(_sync);
            try
            {
                if (_connection == null)
                    throw new ObjectDisposedException(GetType().FullName);

                if (_depth == 0)
                    Run("BEGIN IMMEDIATE");

                _depth++;
                return new Scope(this);
            }
            catch
            {
                Monitor.Exit(_sync);
                throw;
            }
        }

        public IDisposable EnterLock()
        {
            return EnterUpdate();
        }

        public IScopeConnection Clone()
        {
            lock (_sync)
            {
                if (_connection == null)
                    throw new ObjectDisposedException(GetType().FullName);
            }

            return new SQLiteScopeConnection(_fileName, SqliteOpenMode.ReadWrite);
        }

        public void CheckIntegrity()
        {
            var problems = new List<string>();
            using (IScopeInstance scope = EnterUpdate())
            using (DbCommand command = scope.Connection.CreateCommand())
            {
                command.CommandText = "PRAGMA integrity_check";
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        problems.Add(reader.GetString(0));
                    }
                }
            }

            if (problems.Count != 1 || problems[0] != "ok")
                throw new InvalidDataException("The database " + _fileName + " failed its integrity check: " + string.Join("; ", problems));
        }

        /// <summary>
        /// When this connection changed rows since it opened (or since the last cleanup): VACUUM if pages are free,
        /// then PRAGMA optimize. A connection that only read (e.g. a browser's places.sqlite) is left untouched.
        /// VACUUM cannot run inside a transaction, so nothing is done while this thread is inside a scope.
        /// </summary>
        public void ExecuteCleanup()
        {
            lock (_sync)
            {
                if (_connection == null || _depth > 0)
                    return;

                long changes = (long)Scalar("SELECT total_changes()");
                if (changes == _changesCleaned)
                    return;

                if ((long)Scalar("PRAGMA freelist_count") > 0)
                    Run("VACUUM");
                Run("PRAGMA optimize");

                _changesCleaned = (long)Scalar("SELECT total_changes()");
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_connection == null)
                    return;

                if (_depth > 0)
                {
                    // disposed from inside one of its own scopes: keep what was done
                    try
                    {
                        Run("COMMIT");
                    }
                    catch (SqliteException)
                    {
                    }
                }

                _connection.Dispose();
                _connection = null;
            }
        }

        private void Leave()
        {
            if (!Monitor.IsEntered(_sync))
                throw new SynchronizationLockException("A scope of " + _fileName + " was left on a thread that did not enter it.");

            try
            {
                _depth--;
                if (_depth == 0 && _connection != null)
                    Commit();
            }
            finally
            {
                Monitor.Exit(_sync);
            }
        }

        private void Commit()
        {
            try
            {
                Run("COMMIT");
            }
            catch (SqliteException)
            {
                try
                {
                    Run("ROLLBACK");
                }
                catch (SqliteException)
                {
                    // SQLite already rolled back (e.g. after a full disk)
                }
                throw;
            }
        }

        private void Run(string sql)
        {
            using (SqliteCommand command = _connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        private object Scalar(string sql)
        {
            using (SqliteCommand command = _connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        /// <summary>One entered scope; disposing it (once) leaves it.</summary>
        private sealed class Scope : IScopeInstance
        {
            private SQLiteScopeConnection _owner;

            internal Scope(SQLiteScopeConnection owner)
            {
                _owner = owner;
            }

            public DbConnection Connection => (_owner ?? throw new ObjectDisposedException(nameof(IScopeInstance)))._connection;

            public void Dispose()
            {
                SQLiteScopeConnection owner = _owner;
                if (owner == null)
                    return;

                _owner = null;
                owner.Leave();
            }
        }
    }
}
