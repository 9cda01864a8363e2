// Stands in for SQLiteNetExtensions' read and write operations: related rows are loaded and stored through their {Name}Id foreign keys.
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
    internal class Relationship
    {
        public PropertyInfo Property;
        public RelationshipAttribute Attribute;
        public Type RelatedType;
        /// <summary>
        /// ManyToOne: the key column on the owner; OneToMany: the key column on the children.
        /// </summary>
        public PropertyInfo ForeignKey;

        public bool ToMany => Attribute is OneToManyAttribute;

        /// <summary>
        /// Only ManyToOne and OneToMany properties are recognised here. The library also handles
        /// one-to-one, many-to-many through an intermediate table, and text blobs.
        /// </summary>
        public static IEnumerable<Relationship> Of(Type type)
        {
            foreach (var property in type.GetRuntimeProperties())
            {
                var attribute = property.GetCustomAttribute<RelationshipAttribute>(true);
                if (attribute == null)
                    continue;
                var toMany = attribute is OneToManyAttribute;
                var related = toMany ? ElementType(property.PropertyType) : property.PropertyType;
                var keyOwner = toMany ? related : type;
                var keyTarget = toMany ? type : related;
                var explicitName = toMany ? attribute.InverseForeignKey : attribute.ForeignKey;
                var names = explicitName != null
                    ? new[] { explicitName }
                    : toMany
                        ? new[] { type.Name + "Id", type.Name + "Key", type.Name + "ForeignKey" }
                        : new[] { property.Name + "Id", property.Name + "Key", property.Name + "ForeignKey", related.Name + "Id" };
                var candidates = keyOwner.GetRuntimeProperties().ToList();
                var foreignKey = explicitName == null
                    ? candidates.FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == keyTarget && names.Contains(p.Name))
                      ?? candidates.FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == keyTarget)
                    : null;
                // This stub throws InvalidOperationException when no key is found, where the
                // library throws its own IncorrectRelationshipException.
                foreignKey = foreignKey ?? names.Select(n => candidates.FirstOrDefault(p => p.Name == n)).FirstOrDefault(p => p != null)
                    ?? throw new InvalidOperationException($"No foreign key for {type.Name}.{property.Name} on {keyOwner.Name}");
                yield return new Relationship { Property = property, Attribute = attribute, RelatedType = related, ForeignKey = foreignKey };
            }
        }

        static Type ElementType(Type listType)
        {
            if (listType.IsArray)
                return listType.GetElementType();
            return listType.GetGenericArguments().Single();
        }

        public static object Convert(object value, Type to)
        {
            if (value == null)
                return null;
            var target = Nullable.GetUnderlyingType(to) ?? to;
            return target.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, target);
        }
    }

    /// <summary>
    /// The library's FindWithChildren, which gives null for a missing key where GetWithChildren
    /// throws, is not in this stub.
    /// </summary>
    public static class ReadOperations
    {
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var elements = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var element in elements)
                conn.GetChildren(element, recursive);
            return elements;
        }

        /// <summary>
        /// Fills every relationship property of the element from the database. When recursive, each
        /// related object gets its relationships that cascade reads, and so on down.
        /// </summary>
        public static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false) => GetChildren(conn, element, recursive, false);

        static void GetChildren(SQLiteConnection conn, object element, bool recursive, bool cascadeOnly)
        {
            if (element == null)
                return;
            var type = element.GetType();
            var pk = conn.GetMapping(type).PK;
            foreach (var relationship in Relationship.Of(type).Where(r => !cascadeOnly || r.Attribute.IsCascadeRead))
            {
                var relatedMapping = conn.GetMapping(relationship.RelatedType);
                var loaded = new List<object>();
                if (relationship.ToMany)
                {
                    var key = pk?.GetValue(element);
                    var column = relatedMapping.FindColumnWithPropertyName(relationship.ForeignKey.Name).Name;
                    if (key != null)
                        loaded.AddRange(conn.Query(relatedMapping, $"select * from \"{relatedMapping.TableName}\" where \"{column}\" = ?", key));
                    var propertyType = relationship.Property.PropertyType;
                    object value;
                    if (propertyType.IsArray)
                    {
                        var array = Array.CreateInstance(relationship.RelatedType, loaded.Count);
                        for (var i = 0; i < loaded.Count; i++)
                            array.SetValue(loaded[i], i);
                        value = array;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(propertyType.IsInterface ? typeof(List<>).MakeGenericType(relationship.RelatedType) : propertyType);
                        foreach (var child in loaded)
                            list.Add(child);
                        value = list;
                    }
                    relationship.Property.SetValue(element, value);
                }
                else
                {
                    var key = relationship.ForeignKey.GetValue(element);
                    var related = key == null ? null : conn.Find(key, relatedMapping);
                    if (related != null)
                        loaded.Add(related);
                    relationship.Property.SetValue(element, related);
                }
                if (recursive)
                    foreach (var related in loaded)
                        GetChildren(conn, related, true, true);
            }
        }
    }

    /// <summary>
    /// Only single-element insert and update exist here. The library also offers
    /// InsertAllWithChildren, InsertOrReplaceWithChildren and deletes that follow CascadeDelete, so
    /// that flag has no effect in this stub.
    /// </summary>
    public static class WriteOperations
    {
        /// <summary>
        /// Inserts the element and links its relationships by their keys. When recursive, the related
        /// objects of the relationships that cascade inserts are inserted too, with their children.
        /// </summary>
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            RefreshForeignKeys(conn, element);
            conn.Insert(element);
            if (recursive)
                foreach (var relationship in Relationship.Of(element.GetType()).Where(r => r.Attribute.IsCascadeInsert && !r.Attribute.ReadOnly))
                    foreach (var related in RelatedObjects(relationship, element))
                        conn.InsertWithChildren(related, true);
            UpdateInverseForeignKeys(conn, element);
        }

        /// <summary>
        /// Updates the element after setting its foreign keys from the related objects, and points
        /// the rows of its to-many relationships at it: listed children are linked, others unlinked.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            RefreshForeignKeys(conn, element);
            conn.Update(element);
            UpdateInverseForeignKeys(conn, element);
        }

        static IEnumerable<object> RelatedObjects(Relationship relationship, object element)
        {
            var value = relationship.Property.GetValue(element);
            if (value == null)
                return Enumerable.Empty<object>();
            return relationship.ToMany ? ((IEnumerable)value).Cast<object>() : new[] { value };
        }

        static void RefreshForeignKeys(SQLiteConnection conn, object element)
        {
            var type = element.GetType();
            var pk = conn.GetMapping(type).PK?.GetValue(element);
            foreach (var relationship in Relationship.Of(type).Where(r => !r.Attribute.ReadOnly))
            {
                var relatedPk = conn.GetMapping(relationship.RelatedType).PK;
                foreach (var related in RelatedObjects(relationship, element))
                {
                    if (relationship.ToMany)
                        relationship.ForeignKey.SetValue(related, Relationship.Convert(pk, relationship.ForeignKey.PropertyType));
                    else
                        relationship.ForeignKey.SetValue(element, Relationship.Convert(relatedPk.GetValue(related), relationship.ForeignKey.PropertyType));
                }
            }
        }

        static void UpdateInverseForeignKeys(SQLiteConnection conn, object element)
        {
            var type = element.GetType();
            var pk = conn.GetMapping(type).PK?.GetValue(element);
            if (pk == null)
                return;
            foreach (var relationship in Relationship.Of(type).Where(r => r.ToMany && !r.Attribute.ReadOnly))
            {
                if (relationship.Property.GetValue(element) == null)
                    continue;
                var mapping = conn.GetMapping(relationship.RelatedType);
                var column = mapping.FindColumnWithPropertyName(relationship.ForeignKey.Name).Name;
                var childKeys = RelatedObjects(relationship, element).Select(c => mapping.PK.GetValue(c)).Where(k => k != null).ToList();
                var table = $"\"{mapping.TableName}\"";
                var pkColumn = $"\"{mapping.PK.Name}\"";
                var keep = childKeys.Count == 0 ? "" : $" and {pkColumn} not in ({string.Join(", ", childKeys.Select(k => "?"))})";
                conn.Execute($"update {table} set \"{column}\" = null where \"{column}\" = ?{keep}", new[] { pk }.Concat(childKeys).ToArray());
                foreach (var childKey in childKeys)
                    conn.Execute($"update {table} set \"{column}\" = ? where {pkColumn} = ?", pk, childKey);
            }
        }
    }
}

namespace SQLiteNetExtensionsAsync.Extensions
{
    using System.Threading;
    using System.Threading.Tasks;
    using SQLiteNetExtensions.Extensions;
    using SyncRead = SQLiteNetExtensions.Extensions.ReadOperations;
    using SyncWrite = SQLiteNetExtensions.Extensions.WriteOperations;

    internal static class Locked
    {
        public static Task<T> Run<T>(SQLiteAsyncConnection conn, Func<SQLiteConnection, T> work, CancellationToken cancellationToken = default)
        {
            return Task.Run(() =>
            {
                var connection = conn.GetConnection();
                using (connection.Lock())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return work(connection);
                }
            }, cancellationToken);
        }
    }

    public static class ReadOperations
    {
        public static Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false, CancellationToken cancellationToken = default) where T : new()
        {
            return Locked.Run(conn, c => SyncRead.GetWithChildren<T>(c, pk, recursive), cancellationToken);
        }

        public static Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false, CancellationToken cancellationToken = default) where T : new()
        {
            return Locked.Run(conn, c => SyncRead.GetAllWithChildren(c, filter, recursive), cancellationToken);
        }

        public static Task GetChildrenAsync<T>(this SQLiteAsyncConnection conn, T element, bool recursive = false, CancellationToken cancellationToken = default)
        {
            return Locked.Run(conn, c => { SyncRead.GetChildren(c, element, recursive); return true; }, cancellationToken);
        }
    }

    public static class WriteOperations
    {
        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false, CancellationToken cancellationToken = default)
        {
            return Locked.Run(conn, c => { c.RunInTransaction(() => SyncWrite.InsertWithChildren(c, element, recursive)); return true; }, cancellationToken);
        }

        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection conn, object element, CancellationToken cancellationToken = default)
        {
            return Locked.Run(conn, c => { c.RunInTransaction(() => SyncWrite.UpdateWithChildren(c, element)); return true; }, cancellationToken);
        }
    }
}
