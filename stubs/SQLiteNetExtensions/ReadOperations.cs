// Stand-in for SQLiteNetExtensions.Extensions (the SQLiteNetExtensions library): GetAllWithChildren,
// the one extension method the code calls, reading the rows and then each relationship property
// from the rows its ForeignKey points at.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
        {
            var query = conn.Table<T>();
            if (filter != null)
                query = query.Where(filter);
            var rows = query.ToList();
            foreach (var row in rows)
                GetChildren(conn, row, recursive);
            return rows;
        }

        static void GetChildren(SQLiteConnection conn, object row, bool recursive)
        {
            var type = row.GetType();
            foreach (var property in type.GetRuntimeProperties())
            {
                var relation = property.GetCustomAttribute<RelationshipAttribute>(true);
                if (relation == null || !property.CanWrite)
                    continue;
                object value = relation is OneToManyAttribute
                    ? ReadMany(conn, type, row, property.PropertyType)
                    : ReadOne(conn, type, row, property.PropertyType);
                property.SetValue(row, value);
                if (recursive && relation.CascadeOperations.HasFlag(CascadeOperation.CascadeRead) && value != null)
                {
                    if (value is IEnumerable children)
                        foreach (var child in children)
                            GetChildren(conn, child, recursive);
                    else
                        GetChildren(conn, value, recursive);
                }
            }
        }

        // OneToOne: this row's ForeignKey property to the related type holds the related row's primary key.
        static object ReadOne(SQLiteConnection conn, Type type, object row, Type relatedType)
        {
            var key = ForeignKeyTo(type, relatedType);
            var id = key?.GetValue(row);
            // A OneToOne without a ForeignKey on this row's own type gives null in this stub,
            // whereas the library also accepts the key on the related type, pointing back here,
            // and reads that row.
            if (id == null)
                return null;
            return conn.Find(id, conn.GetMapping(relatedType));
        }

        // OneToMany: the related rows whose ForeignKey property to this type equals this row's primary key.
        static object ReadMany(SQLiteConnection conn, Type type, object row, Type listType)
        {
            var elementType = listType.GenericTypeArguments[0];
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            var key = ForeignKeyTo(elementType, type);
            var pk = conn.GetMapping(type).PK;
            if (key != null && pk != null)
            {
                var map = conn.GetMapping(elementType);
                var column = map.FindColumnWithPropertyName(key.Name).Name;
                var sql = "select * from \"" + map.TableName + "\" where \"" + column + "\" = ?";
                foreach (var child in conn.Query(map, sql, pk.GetValue(row)))
                    list.Add(child);
            }
            return list;
        }

        static PropertyInfo ForeignKeyTo(Type type, Type foreignType)
        {
            return type.GetRuntimeProperties().FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == foreignType);
        }
    }
}
