using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Reflection;

namespace Entities.Dtos
{
    /// <summary>
    /// Builds the T-SQL that a publish receiver runs for an entity: the table comes from [Table], the
    /// columns are the mapped scalar properties, and the key is the [Key] property (sent explicitly,
    /// so callers wrap inserts in IDENTITY_INSERT).
    /// </summary>
    public static class SqlScript
    {
        static IEnumerable<PropertyInfo> Columns(Type type) => type.GetProperties()
            .Where(p => p.CanWrite && p.GetCustomAttribute<NotMappedAttribute>() == null)
            .Where(p => (Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType) is var t && (t.IsPrimitive || t == typeof(string) || t == typeof(DateTime)));

        static string Table(Type type) => $"[dbo].[{type.GetCustomAttribute<TableAttribute>().Name}]";

        static string Key(Type type) => type.GetProperties().First(p => p.GetCustomAttribute<KeyAttribute>() != null).Name;

        public static string Literal(object value) => value switch
        {
            null => "NULL",
            string s => $"N'{s.Replace("'", "''")}'",
            bool b => b ? "1" : "0",
            DateTime d => $"'{d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)}'",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        /// <summary>A copy holding only the stored columns, so no navigation graph goes on the wire.</summary>
        public static T Scalars<T>(T entity) where T : class, new()
        {
            if (entity == null) return null;
            var copy = new T();
            foreach (var p in Columns(typeof(T))) p.SetValue(copy, p.GetValue(entity));
            return copy;
        }

        public static string Insert<T>(T entity)
        {
            if (entity == null) return "";
            var cols = Columns(typeof(T)).ToList();
            return $"INSERT INTO {Table(typeof(T))} ({string.Join(", ", cols.Select(c => $"[{c.Name}]"))}) VALUES ({string.Join(", ", cols.Select(c => Literal(c.GetValue(entity))))});";
        }

        public static string Update<T>(T entity)
        {
            if (entity == null) return "";
            var key = Key(typeof(T));
            var sets = Columns(typeof(T)).Where(c => c.Name != key).Select(c => $"[{c.Name}] = {Literal(c.GetValue(entity))}");
            return $"UPDATE {Table(typeof(T))} SET {string.Join(", ", sets)} WHERE [{key}] = {Literal(typeof(T).GetProperty(key).GetValue(entity))};";
        }

        public static string Delete<T>(int id) => $"DELETE FROM {Table(typeof(T))} WHERE [{Key(typeof(T))}] = {id};";
    }
}
