/*
 * Generic storage contract for class types: get or delete by long id, insert, list by keyed
 * filters, and update given the names of changed properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DIYPointBankSOAP.DataAccess
{
    public interface IDataAccess<T> where T : class
    {
        void Delete(long id);
        T Get(long id);
        T Insert(T newItem);
        Collection<T> List(Dictionary<string, object> filters);
        void Update(T updatedItem, string[] modifiedPropertyNames);
    }
}
