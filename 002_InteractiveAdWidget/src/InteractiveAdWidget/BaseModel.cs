using System;
using System.Collections.Generic;

namespace InteractiveAdWidget
{
    /// <summary>
    /// A model read from a JSON dictionary; a missing key reads as empty or 0.
    /// </summary>
    public class BaseModel
    {
        private readonly IDictionary<string, object> _document;

        public BaseModel(IDictionary<string, object> document)
        {
            _document = document;
        }

        public string GetString(string key)
        {
            object value;
            return _document.TryGetValue(key, out value) && value != null ? Convert.ToString(value) : string.Empty;
        }

        public int GetInt(string key)
        {
            object value;
            return _document.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value) : 0;
        }
    }
}
