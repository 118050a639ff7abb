// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace WelmeLio.Core.Settings
{
    /// <summary>A node of the user's settings tree: a value and named children, reached by '/'-separated paths.</summary>
    public class Setting
    {
        private readonly Dictionary<string, Setting> _children = new Dictionary<string, Setting>(StringComparer.OrdinalIgnoreCase);

        public object Value { get; set; }

        /// <summary>The named children, in no set order.</summary>
        public IReadOnlyDictionary<string, Setting> Children => _children;

        /// <summary>Sets the value at the path, creating the path.</summary>
        public object this[string strPath]
        {
            set => AddPath(strPath).Value = value;
        }

        /// <summary>The node at the path, created with the nodes before it where missing.</summary>
        public Setting AddPath(string strPath)
        {
            Setting node = this;
            foreach (string strName in strPath.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!node._children.TryGetValue(strName, out Setting child))
                {
                    child = new Setting();
                    node._children.Add(strName, child);
                }
                node = child;
            }
            return node;
        }

        /// <summary>The node at the path, or null where it does not exist.</summary>
        public Setting GotoPath(string strPath)
        {
            Setting node = this;
            foreach (string strName in strPath.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (node == null || !node._children.TryGetValue(strName, out node))
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>The value at the path as T, or default(T) where there is none.</summary>
        public T GetValue<T>(string strPath)
        {
            return GetValue(strPath, default(T));
        }

        /// <summary>The value at the path as T (text is converted), or the default where there is none.</summary>
        public T GetValue<T>(string strPath, T tDefault)
        {
            return ConvertValue(GotoPath(strPath)?.Value, tDefault);
        }

        /// <summary>This node's own value as T, or the default where it has none.</summary>
        public T GetValue<T>(T tDefault)
        {
            return ConvertValue(Value, tDefault);
        }

        private static T ConvertValue<T>(object value, T tDefault)
        {
            if (value is T typed)
            {
                return typed;
            }
            if (value is string strValue)
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(strValue);
            }
            return tDefault;
        }

        /// <summary>Sets the value at the path; onChanged runs when the value differs from the one stored.</summary>
        public void SetValue<T>(string strPath, T tValue, Action onChanged = null)
        {
            Setting node = AddPath(strPath);
            if (!Equals(node.Value, tValue))
            {
                node.Value = tValue;
                onChanged?.Invoke();
            }
        }
    }
}
