/*
 * Narrows a context to what Repository needs. It keeps EF Core's tracking, set and save members,
 * which DbContext already supplies, plus the raw-SQL and count helpers that BraberiaContext adds.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using System;

namespace DB.Data
{
    public interface IBraberiaContext : IDisposable
    {
        EntityEntry<TEntity> Entry<TEntity>(TEntity entity)
            where TEntity : class;

        DbSet<TEntity> Set<TEntity>() where TEntity : class;

        IModel Model { get; }

        int SaveChanges();

        void RunSql(string pSql);

        int ExecuteSqlCommand(string sql, params object[] parameters);

        int CustomCountQuery(String v);
    }
}
