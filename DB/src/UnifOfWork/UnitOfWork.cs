/*
 * Commits a context's pending changes, retrying on optimistic concurrency conflicts by refreshing
 * each conflicting entry from the database before saving again; disposing the unit of work also
 * disposes the context.
 */
using DB.Data;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq.Expressions;

namespace DB.UnifOfWork
{
    public abstract class UnitOfWork : IUnitOfWork, IDisposable
    {
        private bool disposed = false;
        protected IBraberiaContext _context { get; private set; }
        public UnitOfWork(IBraberiaContext context)
        {
            _context = context;
        }
        public virtual int Complete()
        {
            bool saveFailed = false;
            // count is decremented before each attempt and the loop stops at zero, so at most 10
            // saves are tried; after that the method returns -1 instead of a row count.
            var count = 10;
            do
            {
                count--;
                try
                {
                    return _context.SaveChanges();
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    saveFailed = TrySaving(ex);

                }
            } while (saveFailed && count > 0);
            return -1;
        }

        private static bool TrySaving(DbUpdateConcurrencyException ex)
        {
            bool ret = true;
            foreach (var entry in ex.Entries)
            {
                try
                {
                    var proposedValues = entry.GetDatabaseValues();
                    // A null result means the row no longer exists in the database; otherwise
                    // setting the original values to the database values lets the next save pass
                    // the concurrency check while keeping the entry's current values.
                    if (proposedValues == null)
                        entry.Reload();
                    else
                        entry.OriginalValues.SetValues(proposedValues);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error during resolving DbUpdateConcurrencyExceptions: " + e.Message);
                }
            }
            return ret;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this._context.Dispose();
                }
                this.disposed = true;
            }
        }

        ~UnitOfWork()
        {
            Dispose(false);
        }
    }

 }
