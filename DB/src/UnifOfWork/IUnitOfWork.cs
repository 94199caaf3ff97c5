/*
 * A disposable unit with an int-returning Complete, plus its provider.
 */
using System;

namespace DB.UnifOfWork
{

    public interface IUnitOfWork : IDisposable
    {
        int Complete();
    }
    public interface IUnitOfWorkProvider
    {
        IUnitOfWork Get();
    }
}
