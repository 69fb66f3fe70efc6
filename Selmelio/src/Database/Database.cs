/*
 * Gives DataRow helpers and a generic base that updates one row by id through a data adapter and
 * command builder. Updater checks its inputs and creates any missing columns through the table's
 * column cache. It then selects the id plus the columns being set, copies converted values into
 * the filled row, and lets the adapter write the change back. Errors raised inside the connection
 * callback are kept in captured locals and copied to the out message only after WithConnection
 * returns. A concurrency failure is handed to Update with the same arguments.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace Selmelio.Database
{
    using Selmelio.Core;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;

    /// <summary>
    /// Static, so a change to either property applies process-wide; Logger writes each message to
    /// the console until replaced.
    /// </summary>
    public static class Hooks
    {
        public static Action<string> Logger { get; set; } = Console.WriteLine;

        public static bool IsEmptyFilterEnabled { get; set; } = true;
    }

    public static class Extensions
    {
        /// <summary>
        /// Copies each column of a row into a dictionary keyed by the lowercased column name, so a
        /// column named Title is stored under 'title'. Columns for which Get returns false are left
        /// out rather than stored with an empty value.
        /// </summary>
        public static Dictionary<string, string?> ToDictionary(this DataRow row)
        {
            Dictionary<string, string?> result = new Dictionary<string, string?>();
            foreach (var column in row.Table.Columns.Cast<DataColumn>())
            {
                if (row.Get(column, out var value))
                {
                    result[column.ColumnName.ToLower()] = value;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes each pair into the row field of the same name, overwriting what was there; the
        /// DataRow indexer throws if a key names no column of the row's table.
        /// </summary>
        public static void Extend(this DataRow row, Dictionary<string, string> d)
        {
            foreach (var pair in d)
            {
                row[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Reads a field by name and hands the raw cell, which may be DBNull, to Converters.To for
        /// conversion to T.
        /// </summary>
        public static T? Get<T>(this DataRow row, string field)
        {
            return Converters.To<T>(row[field]);
        }
        /// <summary>
        /// Turns the cell into text with ToString and reports whether IsEmpty rejects it; a null
        /// cell reference leaves value null.
        /// </summary>
        public static bool Get(this DataRow row, DataColumn column, out string? value)
        {
            value = row[column.ColumnName]?.ToString();
            return !value.IsEmpty();
        }

    }

    /// <summary>
    /// Adds adapter-based row updating on top of the three-parameter base; subclasses supply the
    /// provider's DbDataAdapter and DbCommandBuilder.
    /// </summary>
    public abstract class Database<TConnection, TCommand, TReader, TDataAdapter, TCommandBuilder> : Database<TConnection, TCommand, TReader>
        where TConnection : DbConnection
        where TCommand : DbCommand
        where TReader : DbDataReader
        where TDataAdapter : DbDataAdapter
        where TCommandBuilder : DbCommandBuilder
    {
        public Database(bool isReadOnlyMode) : base(isReadOnlyMode)
        {
        }

        public abstract TDataAdapter GetDataAdapter(string sqlStatement, TConnection connection);
        /// <summary>
        /// The builder is attached to the adapter so the adapter's Update can run UPDATE commands
        /// generated from the select statement.
        /// </summary>
        public abstract TCommandBuilder GetCommandBuilder(TDataAdapter dataAdapter);

        /// <summary>
        /// Returns true when the row was written; on false, errorMessage holds the reason. Ids
        /// below 1 and empty value sets are rejected before any database work.
        /// </summary>
        public override bool Updater(DatabaseTable table, int id, ColumnValues values, out string? errorMessage)
        {
            if (table is null)
            {
                errorMessage = "Table is null";
                return false;
            }

            if (id < 1)
            {
                errorMessage = "Id specified is " + id.ToString();
                return false;
            }

            if (!values.Any())
            {
                errorMessage = "No values specified";
                return false;
            }
            DataSet dataSet = new DataSet();
            StringBuilder sql = new StringBuilder();
            // The id column is only used to find the row, never set.
            var setList = values.Keys.Where(k => k != table.IdField).ToList();
            foreach (var set in setList)
            {
                sql = sql.AddToList($"{set} = @p{set}", ", ");
                // Any column not yet known is added to the table schema before the select, so both
                // the select and the row writes can refer to it; a creation failure returns before
                // connecting.
                if (!table.Columns.Contains(set))
                {
                    if (!table.Columns.GetOrCreate(set, out var column, out var error))
                    {
                        errorMessage = error;
                        return false;
                    }
                }
            }

            // When values held only the id field, all fields are selected so the row can still be
            // loaded.
            if (!setList.Any())
            {
                sql = new StringBuilder("select " + table.AllFields);
            }
            else
            {
                // The id stays in the select because the command builder needs a key column to
                // generate an UPDATE for the adapter.
                sql = new StringBuilder("select " + table.IdField + "," + setList.ToStringList());
            }
            // id is an int already checked to be at least 1; e.g. table items, IdField id and id 7
            // end the statement with FROM items where id = 7.
            sql.Append($" FROM {table.Name} where {table.IdField} = {id}");

            // These locals carry results out of the callback, which returns nothing.
            bool isConcurrentError = false;
            bool result = true;
            string? err = null;
            // A failure of WithConnection itself is reported separately from errors the callback
            // records in err.
            if (!WithConnection(connection =>
            {
                try
                {
                    using (var dataAdapter = GetDataAdapter(sql.ToString(), connection))
                    using (var commandBuilder = GetCommandBuilder(dataAdapter))
                    {
                        try
                        {
                            dataAdapter.Fill(dataSet, table.Name);
                        }
                        catch (Exception ex)
                        {
                            err = "Error filling dataset sql=" + sql?.ToString() + ", ex=" + ex.ToString();
                            result = false;
                            return;
                        }

                        // A missing row is treated as an error, not as a no-op.
                        if (dataSet.Tables[table.Name].Rows.Count == 0)
                        {
                            err = "No row in " + table.Name + " with " + table.IdField + " = " + id.ToString();
                            result = false;
                            return;
                        }

                        // The same values are written into every row the select returned.
                        foreach (DataRow row in dataSet.Tables[table.Name].Rows)
                        {
                            foreach (var value in values)
                            {
                                // Columns that GetOrCreate cannot supply are skipped without an
                                // error.
                                if (table.Columns.GetOrCreate(value.Key, out var c, out _))
                                {
                                    try
                                    {
                                        // Each string value is converted to the column's storage
                                        // type before assignment; booleans are converted with
                                        // Converters.To<bool> and stored as the integer ToInteger
                                        // gives.
                                        switch (c.Type)
                                        {
                                            case DatabaseTableColumnTypes.Date:
                                                row[value.Key] = Converters.To<DateTime>(value.Value);
                                                break;
                                            case DatabaseTableColumnTypes.Float:
                                                row[value.Key] = Converters.To<double>(value.Value);
                                                break;
                                            case DatabaseTableColumnTypes.Integer:
                                                row[value.Key] = Converters.To<int>(value.Value);
                                                break;
                                            case DatabaseTableColumnTypes.Boolean:
                                                row[value.Key] = Converters.To<bool>(value.Value).ToInteger();
                                                break;
                                            case DatabaseTableColumnTypes.LongString:
                                                row[value.Key] = value.Value;
                                                break;
                                            // Plain string columns widen their in-memory Size when
                                            // a longer value arrives, so a 300-character value in
                                            // a 255 column sets Size to 300; no ALTER is run here.
                                            default:
                                                row[value.Key] = value.Value;
                                                if (value.Value.Length > c.Size)
                                                {
                                                    c.Size = value.Value.Length;
                                                }
                                                break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A conversion failure returns before the adapter's
                                        // Update, so nothing from this call is written.
                                        Logger("Could not add value key=" + value.Key + ", ex=" + ex.ToString());
                                        err = "Could not add value key=" + value.Key + " because " + ex.Message;
                                        result = false;
                                        return;
                                    }
                                }
                            }
                        }
                        try
                        {
                            // The adapter sends only rows whose values changed in the DataSet.
                            dataAdapter.Update(dataSet, table.Name);
                            result = true;
                        }
                        catch (DBConcurrencyException)
                        {
                            isConcurrentError = true;
                            result = false;
                        }
                        catch (Exception ex)
                        {
                            err = "Error during update. table=" + table.Name + ", id=" + id.ToString() + ", data=" + values.ToJson() + ", ex=" + ex.ToString();
                            result = false;
                        }
                        }
                }
                catch (Exception ex)
                {
                    result = false;
                    err = "Error during update because GetDataAdapter failed. table=" + table.Name + ", id=" + id.ToString() + ", data=" + values.ToJson() + ", ex=" + ex.ToString();
                }
            }, out errorMessage))
            {
                // Here errorMessage comes from WithConnection.
                errorMessage = "Error in WithConnection because " + errorMessage;
                return false;
            }

            if (!result)
            {
                // A concurrency conflict is passed to Update with the same arguments, and that
                // result replaces this one.
                if (isConcurrentError)
                {
                    return Update(table, id, values, out errorMessage);
                }
            }

            // A message recorded inside the callback overrides whatever WithConnection left in
            // errorMessage.
            if (err != null)
            {
                errorMessage = err;
            }
            return result;
        }
    }
}
