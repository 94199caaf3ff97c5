/*
 * Wraps a roaming client context in a unit of work that exposes an account repository, sharing one
 * context between the base and the repository.
 */
using DB.Client.Context;
using DB.Client.Repository;
using DB.Data.Connection;
using DB.UnifOfWork;

namespace DB.Client.Account.UnitOfWork
{
  public class ClientRoamingAccountUnitOfWork : global::DB.UnifOfWork.UnitOfWork
  {
    /// <summary>
    /// Private, so callers cannot hand in a context; they supply SqliteInfo or nothing, and a fresh
    /// context is built.
    /// </summary>
    private ClientRoamingAccountUnitOfWork(ClientRoamingContext pContext)
      : base(pContext)
    {
      Accounts = new AccountRepository(pContext);
    }
    public ClientRoamingAccountUnitOfWork(SqliteInfo pInfo)
      : this(new ClientRoamingContext(pInfo))
    {
    }
    public ClientRoamingAccountUnitOfWork()
      : this(new ClientRoamingContext())
    {
    }
    protected ClientRoamingContext Context => _context as ClientRoamingContext;
    public IAccountRepository Accounts { get; private set; }
  }
}
