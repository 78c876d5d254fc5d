/*
 * Builds a list of models by passing each element of a JSON array to the given factory, keeping
 * array order; the collection exposes only enumeration over that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;

namespace InteractiveAdWidget
{
    /// <summary>
    /// The models made from each JSON object of an array, in order.
    /// </summary>
    public class BaseCollection<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public BaseCollection(JsonArray documents, Func<IDictionary<string, object>, T> create)
        {
            foreach (object document in documents)
                _items.Add(create((IDictionary<string, object>)document));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
