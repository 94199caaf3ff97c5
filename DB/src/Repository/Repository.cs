/*
 * Generic repository for Entity subtypes over an IBraberiaContext. Add, Remove, Update and their
 * range forms only change tracking state and take effect when the context saves. Delete and Clear
 * write to the database immediately.
 */
using DB.Data;
using DB.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Z.EntityFramework.Plus;

namespace DB.Repository
{
    public class Repository<T> : IRepository<T> where T : Entity
    {
        protected readonly IBraberiaContext Context;

        public Repository(IBraberiaContext context)
        {
            Context = context;
        }

        public T Get(String id)
        {
            // Matches on the ID key and returns null when no row has that ID.
            return Context.Set<T>().Where(s => s.ID == id).FirstOrDefault();
        }

        public IEnumerable<T> GetAll()
        {
            return Context.Set<T>().AsEnumerable<T>();
        }

        /// <summary>
        /// Returns a deferred query: the predicate is translated and run each time the result is
        /// enumerated.
        /// </summary>
        public virtual IEnumerable<T> Find(Expression<Func<T, bool>> predicate)
        {
            return Context.Set<T>().Where(predicate);
        }

        public virtual int Count()
        {
            return Context.Set<T>().Count();
        }

        public virtual int Count(Expression<Func<T, bool>> predicate)
        {
            return Context.Set<T>().Where(predicate).Count();
        }

        public virtual void Add(T entity)
        {
            Context.Set<T>().Add(entity);
        }

        public virtual void AddRange(IEnumerable<T> entities)
        {
            Context.Set<T>().AddRange(entities);
        }

        public void Update(T entity)
        {
            // Loads any row with the same key. If the context already tracks that row, the tracked
            // instance is returned, and it is detached so that attaching the passed object raises
            // no duplicate-key conflict.
            var lFidget = Context.Set<T>().Where(e => e.ID == entity.ID).FirstOrDefault();
            if(lFidget != default(T))
            {
                Context.Entry<T>(lFidget).State = EntityState.Detached;     
            }
            Context.Set<T>().Attach(entity);
            // Marks every property modified, so saving writes all columns from the passed object.
            Context.Entry<T>(entity).State = EntityState.Modified;
        }

        public void UpdateRange(IEnumerable<T> entities)
        {
            foreach(var entity in entities)
            {
                Update(entity);
            }
        }

        public void Remove(T entity)
        {
            Context.Set<T>().Remove(entity);
        }

        public virtual void RemoveRange(IEnumerable<T> entities)
        {
            Context.Set<T>().RemoveRange(entities);
        }

        public virtual Boolean IsTracked(T entity)
        {
            // Checks by reference among tracked instances, so an equal copy with the same ID is
            // not counted.
            return Context.Set<T>().Local.Any(e => e == entity);
        }

        public virtual void TryTracking(T entity)
        {
            Context.Set<T>().Attach(entity);
        }

        public bool SetModified(T entity)
        {
            try
            {
                // Returns false instead of throwing, e.g. when another instance with the same key
                // is already tracked.
                Context.Entry(entity).State = EntityState.Modified;
                return true;
            }
            catch (System.Exception)
            {
                return false; 
            }
        }

        public int Delete(Expression<Func<T, bool>> predicate)
        {
            // Z.EntityFramework.Plus batch delete: runs one DELETE now, without SaveChanges, and
            // returns the affected row count.
            return Context.Set<T>().Where(predicate).Delete();
        }

        public void Clear()
        {
            // Deletes from the table the model maps the class to; runs immediately.
            Context.RunSql("DELETE FROM " + Context.Model.FindEntityType(typeof(T)).GetTableName());
        }
    }
}
