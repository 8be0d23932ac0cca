// Stand-in for System.Management (WMI): the members the program calls, with the framework's
// signatures. Classes, queries and methods are served from the machine folder by Provider.cs.

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using WindowsHostStandIn;

namespace System.Management
{
    public enum ManagementStatus
    {
        NoError = 0,
        Failed = unchecked((int)0x80041001),
        NotFound = unchecked((int)0x80041002),
        InvalidParameter = unchecked((int)0x80041008),
        InvalidNamespace = unchecked((int)0x8004100E),
        InvalidClass = unchecked((int)0x80041010),
        InvalidQuery = unchecked((int)0x80041017),
        AlreadyExists = unchecked((int)0x80041019),
        InvalidMethod = unchecked((int)0x8004102E),
        InvalidObjectPath = unchecked((int)0x8004103A)
    }

    [Serializable]
    public class ManagementException : SystemException
    {
        internal ManagementException(ManagementStatus errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ManagementStatus ErrorCode { get; private set; }
    }

    public class InvokeMethodOptions
    {
    }

    public class ObjectQuery
    {
        public ObjectQuery()
        {
        }

        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; set; }
    }

    public class ManagementPath
    {
        public ManagementPath()
        {
        }

        public ManagementPath(string path)
        {
            Path = path;
        }

        public string Path { get; set; }

        public override string ToString()
        {
            return Path;
        }
    }

    public class ManagementScope
    {
        public ManagementScope()
        {
            Path = new ManagementPath(@"root\cimv2");
        }

        public ManagementScope(string path)
        {
            Path = new ManagementPath(path);
        }

        public ManagementPath Path { get; set; }
    }

    public class ManagementObjectSearcher : Component
    {
        public ManagementObjectSearcher(string queryString) : this(new ManagementScope(), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            Scope = scope;
            Query = query;
        }

        public ManagementScope Scope { get; set; }

        public ObjectQuery Query { get; set; }

        public ManagementObjectCollection Get()
        {
            // The query runs and every instance is read at once, so namespace, class and query
            // errors are thrown by Get in this stub. The framework's searcher returns at once by
            // default and raises such errors while the collection is enumerated.
            return new ManagementObjectCollection(Provider.Query(WmiPath.Parse(Scope.Path.Path), Query.QueryString));
        }
    }

    public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> _items;

        internal ManagementObjectCollection(IEnumerable<ManagementBaseObject> items)
        {
            _items = items.ToList();
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Does nothing in this stub, because the items are already held in memory. The framework's
        /// collection releases its WMI enumerator here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class PropertyData
    {
        private readonly ManagementBaseObject _owner;

        internal PropertyData(ManagementBaseObject owner, string name)
        {
            _owner = owner;
            Name = name;
        }

        public string Name { get; private set; }

        public object Value
        {
            get { return _owner[Name]; }
            set { _owner[Name] = value; }
        }
    }

    public class PropertyDataCollection : ICollection, IEnumerable
    {
        private readonly List<PropertyData> _items;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            _items = owner.Values.Keys.Select(n => new PropertyData(owner, n)).ToList();
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public virtual PropertyData this[string propertyName]
        {
            get
            {
                var property = _items.Find(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                if (property == null)
                    throw new ManagementException(ManagementStatus.NotFound, "Not found");
                return property;
            }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    /// <summary>
    /// A WMI object: an instance, a class, method parameters or an embedded object. Only the
    /// properties of its class exist; others throw ManagementException (NotFound).
    /// </summary>
    public class ManagementBaseObject : Component
    {
        internal Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject()
        {
        }

        public virtual object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
            set { SetPropertyValue(propertyName, value); }
        }

        public PropertyDataCollection Properties
        {
            get
            {
                Bind();
                return new PropertyDataCollection(this);
            }
        }

        public object GetPropertyValue(string propertyName)
        {
            Bind();
            object value;
            if (!Values.TryGetValue(propertyName, out value))
                throw new ManagementException(ManagementStatus.NotFound, "Not found");
            return value;
        }

        public void SetPropertyValue(string propertyName, object propertyValue)
        {
            Bind();
            if (!Values.ContainsKey(propertyName))
                throw new ManagementException(ManagementStatus.NotFound, "Not found");
            Values[propertyName] = propertyValue;
        }

        internal virtual void Bind()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal WmiPath WmiPath;
        private bool _bound;

        public ManagementObject()
        {
        }

        public ManagementObject(string path)
        {
            WmiPath = WmiPath.Parse(path);
        }

        internal ManagementObject(WmiPath path, Dictionary<string, object> values)
        {
            WmiPath = path;
            Values = values;
            _bound = true;
        }

        public ManagementPath Path
        {
            get { return new ManagementPath(ToString()); }
        }

        /// <summary>
        /// Reads the object again from the machine.
        /// </summary>
        public void Get()
        {
            Values = Provider.Load(WmiPath).Values;
            _bound = true;
        }

        public ManagementPath Put()
        {
            Provider.Put(WmiPath, Values);
            return Path;
        }

        public void Delete()
        {
            Provider.Delete(WmiPath);
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return Provider.MethodParameters(WmiPath, methodName);
        }

        /// <summary>
        /// The options argument is ignored in this stub. The framework passes its timeout and
        /// context on to WMI.
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            return Provider.Invoke(WmiPath, methodName, inParameters ?? Provider.MethodParameters(WmiPath, methodName));
        }

        /// <summary>
        /// Fills the in-parameters in their declared order and returns ReturnValue (null for
        /// methods without one).
        /// </summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            var inParameters = Provider.MethodParameters(WmiPath, methodName);
            var names = inParameters.Values.Keys.ToList();
            for (var i = 0; args != null && i < args.Length && i < names.Count; i++)
                inParameters.Values[names[i]] = args[i];
            var outParameters = Provider.Invoke(WmiPath, methodName, inParameters);
            object returnValue = null;
            if (outParameters != null)
                outParameters.Values.TryGetValue("ReturnValue", out returnValue);
            // Only ReturnValue comes back. Unlike the framework, this stub does not copy
            // out-parameters back into args.
            return returnValue;
        }

        internal override void Bind()
        {
            if (!_bound && WmiPath != null)
                Get();
        }

        public override string ToString()
        {
            return WmiPath == null ? string.Empty : WmiPath.ToString();
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) : base(path)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Provider.Query(WmiPath, "SELECT * FROM " + WmiPath.ClassName));
        }
    }

    public static class ManagementDateTimeConverter
    {
        /// <summary>
        /// "yyyyMMddHHmmss.ffffff+UUU" (UUU: minutes from UTC) to local time.
        /// </summary>
        public static DateTime ToDateTime(string dmtfDate)
        {
            var utc = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            var offset = int.Parse(dmtfDate.Substring(21), CultureInfo.InvariantCulture);
            return utc.AddMinutes(-offset).ToLocalTime();
        }
    }
}
