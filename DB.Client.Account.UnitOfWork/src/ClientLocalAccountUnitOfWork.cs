/*
 * Wraps a local client context in a unit of work that exposes an account repository; every
 * constructor ends in the context constructor, so the base and the repository share one context.
 */
using DB.Client.Context;
using DB.Client.Context.Local;
using DB.Client.Repository.Local;
using DB.Data;
using DB.Data.Connection;
using DB.UnifOfWork;

namespace DB.Client.Account.UnitOfWork
{
  public class ClientLocalAccountUnitOfWork : global::DB.UnifOfWork.UnitOfWork
  {
    public ClientLocalAccountUnitOfWork(ClientLocalContext pContext)
      : base(pContext)
    {
      Accounts = new AccountRepository(pContext);
    }
    public ClientLocalAccountUnitOfWork()
      : this(new ClientLocalContext())
    {
    }
    public ClientLocalAccountUnitOfWork(SqliteInfo pInfo)
      : this(new ClientLocalContext(pInfo))
    {
    }
    /// <summary>
    /// Uses as, so this yields null if the stored context is not a ClientLocalContext.
    /// </summary>
    protected ClientLocalContext Context => _context as ClientLocalContext;
    public IAccountRepository Accounts { get; private set; }
  }
}
