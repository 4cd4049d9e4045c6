using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Reflection;
using MySqlConnector;

namespace DIYPointBankSOAP.DataAccess
{
    /// <summary>
    /// Data access for <typeparamref name="T"/> through the stored procedures named after it
    /// (T_List, T_Get, T_Insert, T_Update, T_Delete) in the CommerceFulfillment database.
    /// </summary>
    /// <typeparam name="T">The entity; each result column is mapped onto its property of the same name.</typeparam>
    public class SqlStoredProcedureDataAccess<T> : IDataAccess<T> where T : class, new()
    {
        /// <summary>
        /// Read when the instance is created, so a missing "CommerceFulfillment" entry throws
        /// NullReferenceException at construction rather than at the first call.
        /// </summary>
        private readonly string connectionString = ConfigurationManager.ConnectionStrings["CommerceFulfillment"].ConnectionString;

        /// <summary>
        /// Deletes the item with this id (procedure T_Delete, parameter Id).
        /// </summary>
        /// <param name="id">The id.</param>
        public void Delete(long id)
        {
            Execute("Delete", new Dictionary<string, object> { { "Id", id } });
        }

        /// <summary>
        /// Gets the item with this id (procedure T_Get, parameter Id).
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The item, or null when there is none.</returns>
        public T Get(long id)
        {
            Collection<T> items = Execute("Get", new Dictionary<string, object> { { "Id", id } });
            // Only the first row counts; any further rows T_Get returns are dropped.
            return items.Count > 0 ? items[0] : null;
        }

        /// <summary>
        /// Inserts an item (procedure T_Insert, each property a parameter).
        /// </summary>
        /// <param name="newItem">The new item.</param>
        /// <returns>The row the procedure answers, or the item when it answers none.</returns>
        public T Insert(T newItem)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Every public property becomes a parameter, the key included, so T_Insert must
            // declare a parameter for each property name.
            foreach (PropertyInfo property in typeof(T).GetProperties())
                parameters[property.Name] = property.GetValue(newItem);
            Collection<T> items = Execute("Insert", parameters);
            // If the procedure selects no row back, the item is returned as passed, and any key
            // the database generates is not filled in.
            return items.Count > 0 ? items[0] : newItem;
        }

        /// <summary>
        /// Lists the items that match the filters (procedure T_List, each filter a parameter).
        /// </summary>
        /// <param name="filters">Parameter names and values.</param>
        /// <returns>The items.</returns>
        public Collection<T> List(Dictionary<string, object> filters)
        {
            // A null filters throws in Execute. An empty dictionary calls T_List with no
            // parameters.
            return Execute("List", filters);
        }

        /// <summary>
        /// Updates an item (procedure T_Update, the named properties, key included, as parameters).
        /// </summary>
        /// <param name="updatedItem">The updated item.</param>
        /// <param name="modifiedPropertyNames">The properties passed to the procedure.</param>
        public void Update(T updatedItem, string[] modifiedPropertyNames)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (string propertyName in modifiedPropertyNames)
                parameters[propertyName] = typeof(T).GetProperty(propertyName).GetValue(updatedItem);
            Execute("Update", parameters);
        }

        /// <summary>
        /// Calls the procedure T_action and maps the rows it answers onto T.
        /// </summary>
        /// <param name="action">List, Get, Insert, Update or Delete.</param>
        /// <param name="parameters">Parameter names and values.</param>
        /// <returns>The rows as items.</returns>
        private Collection<T> Execute(string action, Dictionary<string, object> parameters)
        {
            Collection<T> items = new Collection<T>();
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = new MySqlCommand(typeof(T).Name + "_" + action, connection))
            {
                command.CommandType = CommandType.StoredProcedure;
                foreach (KeyValuePair<string, object> parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);

                connection.Open();
                // A reader is used for every action, Update and Delete included. Any rows they
                // return are mapped and then dropped.
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        T item = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Columns match properties by exact, case-sensitive name. A column
                            // with no property of that name is skipped.
                            PropertyInfo property = typeof(T).GetProperty(reader.GetName(i));
                            if (property != null && !reader.IsDBNull(i))
                                property.SetValue(item, Convert.ChangeType(reader.GetValue(i), Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
                        }
                        items.Add(item);
                    }
                }
            }
            return items;
        }
    }
}
