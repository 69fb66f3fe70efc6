/*
 * Keeps a link table that pairs items of two master collections, one row per pair holding an int
 * id from each side. The masters are passed in as factories and resolved on first use. Lookups in
 * either direction build an XrefTableConfiguration from the link table and both master tables.
 * They render an inner-join select from it and run it through the opposite master, so that
 * master's item type comes back. Create checks for an existing pair before inserting, and Delete
 * issues a delete statement for the pair.
 */
using Selmelio.Database;
using Selmelio.Database.Ado;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Selmelio.Database.Collections
{
    public class DbItemsXrefs<T1, T1Model, T2, T2Model> : DbItems<DbItemXref, DbItemXref.Model> where T1 : DbItem where T1Model : DbItemData<T1> where T2 : DbItem where T2Model : DbItemData<T2>
    {
        /// <summary>
        /// master1Key and master2Key name the column in each master table that link values point
        /// at; xrefKey1 and xrefKey2 name the link-table columns holding those values.
        /// </summary>
        public DbItemsXrefs(Selmelio.Database.Ado.Database database, Func<DbItems<T1, T1Model>> master1, Func<DbItems<T2, T2Model>> master2, string master1Key, string master2Key, string tableName, string xrefKey1, string xrefKey2) : base(database, tableName)
        {
            // Lazy runs each factory once, on the first read of Master1 or Master2, not here.
            _Master1 = new Lazy<DbItems<T1, T1Model>>(master1);
            Master1Key = master1Key;
            _Master2 = new Lazy<DbItems<T2, T2Model>>(master2);
            Master2Key = master2Key;
            Key1 = xrefKey1;
            Key2 = xrefKey2;

            // Both link columns are ensured as int, matching the int Id values that Create and the
            // lookups put into them.
            Table.CreateColumnIfNecessary<int>(xrefKey1);
            Table.CreateColumnIfNecessary<int>(xrefKey2);
        }

        /// <summary>
        /// Joins on the "id" column of both masters.
        /// </summary>
        public DbItemsXrefs(Selmelio.Database.Ado.Database database, Func<DbItems<T1, T1Model>> master1, Func<DbItems<T2, T2Model>> master2, string tableName, string xrefKey1, string xrefKey2) : this(database, master1, master2, "id", "id", tableName, xrefKey1, xrefKey2)
        {
        }

        private string Key1 { get; }
        private string Key2 { get; }

        private Lazy<DbItems<T1, T1Model>> _Master1 { get; }
        public DbItems<T1, T1Model> Master1 { get { return _Master1.Value; } }
        public string Master1Key { get; }

        private Lazy<DbItems<T2, T2Model>> _Master2 { get; }
        public DbItems<T2, T2Model> Master2 { get { return _Master2.Value; } }
        public string Master2Key { get; }

        /// <summary>
        /// Built anew on every call; reading Master1.Table and Master2.Table here forces both lazy
        /// masters.
        /// </summary>
        private XrefTableConfiguration ToConfiguration()
        {
            var xrefTable = new XrefTable(Table, Key1, Key2);
            var table1 = new XrefJoinedTable(Master1.Table, Master1Key);
            var table2 = new XrefJoinedTable(Master2.Table, Master2Key);
            return new XrefTableConfiguration(xrefTable, table1, table2);
        }

        /// <summary>
        /// Returns the T2 items linked to item: the select filters the link table on Key1 = item.Id
        /// and joins Key2 to Master2Key. Example: link rows (5,7) and (5,9) give, for an item with
        /// Id 5, the Master2 rows whose key is 7 or 9.
        /// </summary>
        public T2[] GetAll(T1 item)
        {
            var configuration = ToConfiguration();

            return Master2.Query(configuration.ToSqlStatementOn2(item.Id)).ToArray();
        }

        /// <summary>
        /// Mirror of the method above: filters on Key2 and returns Master1 items.
        /// </summary>
        public T1[] GetAll(T2 item)
        {
            var configuration = ToConfiguration();

            return Master1.Query(configuration.ToSqlStatementOn1(item.Id)).ToArray();
        }

        /// <summary>
        /// When several rows hold the same pair, the first one Query returns is given; on false the
        /// out value is null.
        /// </summary>
        public bool GetXref(T1 item1, T2 item2, out DbItemXref xref)
        {
            var conditions = new Dictionary<string, string>()
            {
                { Key1, item1.Id.ToString() },
                { Key2, item2.Id.ToString() },
            };
            var all = Query(conditions);

            if (all.Length==0)
            {
                xref = null;
                return false;
            }

            xref = all[0];
            return true;
        }

        private bool Contains(T1 item1, T2 item2)
        {
            var conditions = new Dictionary<string, string>()
            {
                { Key1, item1.Id.ToString() },
                { Key2, item2.Id.ToString() },
            };
            return Query(conditions).Length > 0;
        }

        /// <summary>
        /// An existing pair returns true without inserting, so repeated calls through this method
        /// keep one row for the pair.
        /// </summary>
        public bool Create(T1 item1, T2 item2)
        {
            if (Contains(item1, item2))
                return true;

            var conditions = new Dictionary<string, string>()
            {
                { Key1, item1.Id.ToString() },
                { Key2, item2.Id.ToString() },
            };
            // The inserted record and the error text are discarded; the caller gets the result.
            return Table.Insert(conditions, out var record, out var error);
        }

        /// <summary>
        /// Ids are formatted as integers into the statement; every row holding the pair is removed,
        /// and Execute's result is returned.
        /// </summary>
        public bool Delete(T1 item1, T2 item2)
        {
            var sb = new StringBuilder("delete from " + Table.Name + " where ").Append($"{Key1}={item1.Id} and {Key2}={item2.Id}");
            return Table.Database.Execute(sb.ToString(), out _);
        }
    }

    public class DbItemXref : DbItem
    {
        public DbItemXref(Selmelio.Database.Ado.DatabaseTableRecord record) : base(record)
        {
        }

        /// <summary>
        /// The empty data type paired with DbItemXref in DbItems&lt;DbItemXref,
        /// DbItemXref.Model&gt;.
        /// </summary>
        public class Model : DbItemData<DbItemXref>
        {
            public Model() : base()
            {                
            }
        }
    }

    public class XrefTableConfiguration
    {
        public XrefTableConfiguration(XrefTable xrefTable, XrefJoinedTable table1, XrefJoinedTable table2)
        {
            Xrefs = xrefTable;
            Table1 = table1;
            Table2 = table2;
        }

        public XrefTable Xrefs { get; }
        public XrefJoinedTable Table1 { get; }
        public XrefJoinedTable Table2 { get; }

        /// <summary>
        /// Selects every column of Table1 under the alias table1, in Columns order. It joins link
        /// rows whose Key1 equals Table1.Key and keeps those whose Key2 equals id. Example: table a
        /// (id, name), link table ab (a_id, b_id), key id and id 3 give "select table1.id,
        /// table1.name from a table1 inner join ab xrefs on xrefs.a_id=table1.id where
        /// xrefs.b_id=3".
        /// </summary>
        public string ToSqlStatementOn1(int id)
        {
            return new StringBuilder()
                .Append("select ")
                    .Append(Table1.Table.Columns.Values.Select(i => "table1." + i.Name).Join(", "))
                .Append($" from {Table1.Table.Name} table1 ")
                .Append($"inner join {Xrefs.Table.Name} xrefs on xrefs.{Xrefs.Key1}=table1.{Table1.Key} ")
                    .Append($"where xrefs.{Xrefs.Key2}={id}")
                .ToString();
        }

        /// <summary>
        /// Same shape on Table2: joins on Key2 and filters on Key1 = id.
        /// </summary>
        public string ToSqlStatementOn2(int id)
        {
            return new StringBuilder()
                .Append("select ")
                    .Append(Table2.Table.Columns.Values.Select(i => "table2." + i.Name).Join(", "))
                .Append($" from {Table2.Table.Name} table2 ")
                .Append($"inner join {Xrefs.Table.Name} xrefs on xrefs.{Xrefs.Key2}=table2.{Table2.Key} ")
                    .Append($"where xrefs.{Xrefs.Key1}={id}")
                .ToString();
        }
    }

    /// <summary>
    /// A master table plus the column that link values refer to.
    /// </summary>
    public class XrefJoinedTable
    {
        public XrefJoinedTable(Selmelio.Database.Ado.DatabaseTable table, string joinKey)
        {
            Table = table;
            Key = joinKey;
        }

        public Selmelio.Database.Ado.DatabaseTable Table { get; }
        public string Key { get; }
    }

    /// <summary>
    /// The link table with Key1 holding first-master ids and Key2 holding second-master ids.
    /// </summary>
    public class XrefTable
    {
        public XrefTable(Selmelio.Database.Ado.DatabaseTable table, string xrefKey1, string xrefKey2)
        {
            Table = table;
            Key1 = xrefKey1;
            Key2 = xrefKey2;
        }

        public Selmelio.Database.Ado.DatabaseTable Table { get; }
        public string Key1 { get; }
        public string Key2 { get; }
    }    
}
