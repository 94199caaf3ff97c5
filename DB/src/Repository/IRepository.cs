/*
 * Repository contract over one entity type. It covers lookups and counts, staging adds, removals
 * and updates in the context, tracking checks, and Delete and Clear, which in Repository act on
 * the database at once rather than at save time.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DB.Repository
{
    public interface IRepository<TEntity> where TEntity : class
    {
        TEntity Get(String Id);
        IEnumerable<TEntity> GetAll();
        IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate);
        int Count();
        int Count(Expression<Func<TEntity, bool>> predicate);
        void Add(TEntity entity);
        void AddRange(IEnumerable<TEntity> entities);
        void Remove(TEntity entity);
        void RemoveRange(IEnumerable<TEntity> entities);
        Boolean IsTracked(TEntity entity);
        void TryTracking(TEntity entity);
        void Update(TEntity entity);

        bool SetModified(TEntity entity);

        void UpdateRange(IEnumerable<TEntity> entities);
        int Delete(Expression<Func<TEntity, bool>> predicate);
        void Clear();
    }
}
