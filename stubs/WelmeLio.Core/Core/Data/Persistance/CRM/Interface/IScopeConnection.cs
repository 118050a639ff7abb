// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Data.Common;
using WelmeLio.Core.Data.Persistance.AdoDotNet.Contract;

namespace WelmeLio.Core.Data.Persistance.CRM.Interface
{
    /// <summary>
    /// A connection to one database file. Work happens inside scopes: the first scope a thread enters takes the
    /// connection's lock and begins a transaction; scopes entered inside it on the same thread share both; leaving
    /// the outermost scope commits and releases the lock. Other threads wait for the lock.
    /// </summary>
    public interface IScopeConnection : IDisposable
    {
        IDataFactory Factory { get; }

        /// <summary>Enters a scope (lock and transaction, shared by nested scopes of the same thread).</summary>
        IScopeInstance EnterUpdate();

        /// <summary>Enters a scope to hold the connection across several calls (as EnterUpdate).</summary>
        IDisposable EnterLock();

        /// <summary>A second connection to the same file, for work on another thread.</summary>
        IScopeConnection Clone();

        /// <summary>Throws when the database file fails its integrity check.</summary>
        void CheckIntegrity();

        /// <summary>Gives back space and refreshes statistics when this connection has changed data.</summary>
        void ExecuteCleanup();
    }

    /// <summary>One entered scope of a connection; disposing it leaves the scope.</summary>
    public interface IScopeInstance : IDisposable
    {
        DbConnection Connection { get; }
    }
}
