// Stands in for Z.EntityFramework.Plus (EF Core), which no registry here serves: only
// IQueryable<T>.Delete(), the batch delete that DB.Repository.Repository<T>.Delete calls.
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Microsoft.EntityFrameworkCore.Storage;

namespace Z.EntityFramework.Plus
{
    public static class BatchDeleteExtensions
    {
        /// <summary>
        /// Deletes the rows the query selects at once, by primary key, without the change tracker
        /// or SaveChanges; returns the number of rows deleted.
        /// </summary>
        public static int Delete<T>(this IQueryable<T> query) where T : class
        {
            DbContext context = ContextOf(query.Provider);
            var entityType = context.Model.FindEntityType(typeof(T));
            var keys = entityType.FindPrimaryKey().Properties;
            var sqlHelper = context.GetService<ISqlGenerationHelper>();
            string sql = "DELETE FROM " + sqlHelper.DelimitIdentifier(entityType.GetTableName(), entityType.GetSchema()) + " WHERE "
                + string.Join(" AND ", keys.Select((k, i) => sqlHelper.DelimitIdentifier(k.GetColumnName()) + " = {" + i + "}"));
            int count = 0;
            foreach (T entity in query.AsNoTracking().ToList())
            {
                count += context.Database.ExecuteSqlRaw(sql, keys.Select(k => k.PropertyInfo.GetValue(entity)).ToArray());
            }
            return count;
        }

        // EF Core 3.1 keeps the context behind the query provider: provider -> query compiler ->
        // query context factory -> QueryContextDependencies.CurrentContext.
        static DbContext ContextOf(IQueryProvider provider)
        {
            object compiler = FieldOf<IQueryCompiler>(provider);
            object factory = FieldOf<IQueryContextFactory>(compiler);
            return ((QueryContextDependencies)FieldOf<QueryContextDependencies>(factory)).CurrentContext.Context;
        }

        static object FieldOf<TField>(object owner)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .FirstOrDefault(f => typeof(TField).IsAssignableFrom(f.FieldType));
                if (field != null)
                    return field.GetValue(owner);
            }
            throw new System.NotSupportedException("No " + typeof(TField).Name + " in " + owner.GetType());
        }
    }
}
