// Stand-in for the DevExpress library (XPO persistence), written from this project's callers.
// All sessions share one set of objects in memory. The set is kept in one XML data file
// (XpoDefault.ConnectionString): one element per object, named after its class, one child per
// persistent property, a reference written as the key of the object it points to:
//   <Data>
//     <tblTeilnehmer><TNID>1</TNID><Name>Muster</Name><isVeranstalter>true</isVeranstalter></tblTeilnehmer>
//   </Data>
// A plain Session writes the file on Save(), a UnitOfWork on CommitChanges().
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    public class Session : IDisposable
    {
        public Session()
        {
        }

        public void Dispose()
        {
        }
    }

    public class UnitOfWork : Session
    {
        /// <summary>Writes the data file.</summary>
        public void CommitChanges()
        {
            // Writes every stored object, whichever session last handed it out, and adds nothing
            // of its own: an object made in this unit of work but never passed to Save is not
            // written, whereas XPO's CommitChanges saves the new and changed objects the unit of
            // work tracks without a call to Save.
            ObjectStore.Write();
        }
    }

    public static class XpoDefault
    {
        private static Session session;
        private static string connectionString;

        public static Session Session
        {
            get { return session ?? (session = new Session()); }
            set { session = value; }
        }

        /// <summary>Path of the XML data file; setting it loads that file (none there: no objects).</summary>
        public static string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                // Setting it drops every object held so far, saved or not, and reads the new file,
                // whereas in XPO the connection string only names a database and setting it
                // discards no loaded objects.
                ObjectStore.Load(value);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class KeyAttribute : Attribute
    {
        public KeyAttribute(bool autoGenerate)
        {
            AutoGenerate = autoGenerate;
        }

        internal bool AutoGenerate { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AssociationAttribute : Attribute
    {
        public AssociationAttribute(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NonPersistentAttribute : Attribute
    {
    }

    public abstract class XPBaseObject
    {
        protected XPBaseObject()
            : this(XpoDefault.Session)
        {
        }

        protected XPBaseObject(Session session)
        {
            Session = session ?? XpoDefault.Session;
        }

        /// <summary>The session the object was made in or last fetched through.</summary>
        public Session Session { get; internal set; }

        /// <summary>Adds the object to the stored objects (a new key when it has none yet); a plain
        /// Session writes the data file now, a UnitOfWork on CommitChanges.</summary>
        public void Save()
        {
            ObjectStore.Add(this);
            if (!(Session is UnitOfWork))
                ObjectStore.Write();
        }

        /// <summary>The stored objects of T whose reference property of the same association
        /// (the [Association] on this object's property propertyName) points to this object.</summary>
        protected XPCollection<T> GetCollection<T>(string propertyName) where T : XPBaseObject
        {
            PropertyInfo own = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            AssociationAttribute association = own?.GetCustomAttribute<AssociationAttribute>();
            if (association == null)
                throw new InvalidOperationException(GetType().Name + "." + propertyName + " carries no Association.");
            PropertyInfo[] links = ObjectStore.PersistentProperties(typeof(T))
                .Where(p => p.PropertyType.IsInstanceOfType(this)
                    && p.GetCustomAttribute<AssociationAttribute>()?.Name == association.Name)
                .ToArray();
            if (links.Length == 0)
                throw new InvalidOperationException(typeof(T).Name + " has no reference of association " + association.Name + ".");
            // Each call builds a fresh collection that offers no Add, unlike XPO's association
            // collection; an object joins it only by being stored with its reference property set
            // to this object.
            return new XPCollection<T>(Session, o => links.Any(p => ReferenceEquals(p.GetValue(o, null), this)));
        }
    }

    public class XPCollection : Component, IEnumerable, ISupportInitialize
    {
        private readonly Type objectType;
        private readonly Func<XPBaseObject, bool> condition;
        private Session session;
        private CriteriaOperator criteria;
        private List<XPBaseObject> loaded;
        private List<XPBaseObject> filtered;
        private CriteriaOperator filteredBy;

        public XPCollection()
        {
        }

        public XPCollection(IContainer container)
        {
            container?.Add(this);
        }

        internal XPCollection(Session session, Type objectType, Func<XPBaseObject, bool> condition)
        {
            this.session = session ?? XpoDefault.Session;
            this.objectType = objectType;
            this.condition = condition;
        }

        /// <summary>Chooses the objects that Load fetches; setting it fetches them again on next use.</summary>
        public CriteriaOperator Criteria
        {
            get { return criteria; }
            set
            {
                criteria = value;
                loaded = null;
            }
        }

        /// <summary>Narrows the fetched objects without fetching them again.</summary>
        public CriteriaOperator Filter { get; set; }

        public int Count
        {
            get { return Items().Count; }
        }

        /// <summary>Fetches the stored objects (those meeting Criteria) now.</summary>
        public void Load()
        {
            List<XPBaseObject> fetched = new List<XPBaseObject>();
            if (objectType != null)
            {
                foreach (XPBaseObject o in ObjectStore.ObjectsOf(objectType))
                {
                    if ((condition == null || condition(o)) && (criteria == null || criteria.Fit(o)))
                    {
                        // The one shared object is handed out with its Session switched to this
                        // collection's, whereas XPO gives each session its own instance of a
                        // stored object, so here a change made through one session is seen through
                        // all of them.
                        o.Session = session;
                        fetched.Add(o);
                    }
                }
            }
            loaded = fetched;
            filtered = null;
        }

        internal List<XPBaseObject> Items()
        {
            if (loaded == null)
                Load();
            CriteriaOperator filter = Filter;
            if (filter == null)
                return loaded;
            if (filtered == null || filteredBy != filter)
            {
                filtered = loaded.Where(o => filter.Fit(o)).ToList();
                filteredBy = filter;
            }
            return filtered;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items().GetEnumerator();
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public class XPCollection<T> : XPCollection, IEnumerable<T> where T : XPBaseObject
    {
        public XPCollection()
            : this(XpoDefault.Session)
        {
        }

        public XPCollection(Session session)
            : base(session, typeof(T), null)
        {
        }

        internal XPCollection(Session session, Func<XPBaseObject, bool> condition)
            : base(session, typeof(T), condition)
        {
        }

        public T this[int index]
        {
            get { return (T)Items()[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items().Cast<T>().GetEnumerator();
        }
    }

    /// <summary>LINQ over the stored objects of T (LINQ to objects); the objects it runs over
    /// report the query's session.</summary>
    public class XPQuery<T> : IQueryable<T> where T : XPBaseObject
    {
        private readonly Session session;
        private readonly IQueryable<T> objects;

        public XPQuery(Session session)
        {
            this.session = session ?? XpoDefault.Session;
            objects = Fetch().AsQueryable();
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return objects.Expression; }
        }

        public IQueryProvider Provider
        {
            get { return objects.Provider; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // Runs anew on every execution of a query, so each sees the objects stored at that time.
        private IEnumerable<T> Fetch()
        {
            foreach (XPBaseObject o in ObjectStore.ObjectsOf(typeof(T)))
            {
                // As in XPCollection.Load, the shared object itself is returned with its Session
                // switched, not a separate instance per session as in XPO.
                o.Session = session;
                yield return (T)o;
            }
        }
    }

    /// <summary>The one set of stored objects and its data file.</summary>
    internal static class ObjectStore
    {
        private static readonly object Sync = new object();
        private static readonly List<XPBaseObject> Objects = new List<XPBaseObject>();
        private static readonly HashSet<XPBaseObject> Members = new HashSet<XPBaseObject>(new IdentityComparer());
        // Elements of the data file whose class is not among the loaded assemblies yet.
        private static readonly List<XElement> Pending = new List<XElement>();
        private static readonly Dictionary<string, Type> ClassesByName = new Dictionary<string, Type>();
        private static readonly HashSet<Assembly> ScannedAssemblies = new HashSet<Assembly>();
        private static readonly Dictionary<Type, PropertyInfo[]> PropertyCache = new Dictionary<Type, PropertyInfo[]>();
        private static string path;

        internal static void Load(string file)
        {
            lock (Sync)
            {
                Objects.Clear();
                Members.Clear();
                Pending.Clear();
                path = string.IsNullOrEmpty(file) ? null : file;
                if (path != null && File.Exists(path))
                {
                    XDocument document = XDocument.Load(path);
                    if (document.Root != null)
                        Pending.AddRange(document.Root.Elements());
                }
                ResolvePending();
            }
        }

        internal static List<XPBaseObject> ObjectsOf(Type type)
        {
            lock (Sync)
            {
                ResolvePending();
                return Objects.Where(type.IsInstanceOfType).ToList();
            }
        }

        internal static void Add(XPBaseObject o)
        {
            lock (Sync)
            {
                ResolvePending();
                if (Members.Contains(o))
                    return;
                PropertyInfo key = KeyOf(o.GetType());
                if (key != null)
                {
                    object value = key.GetValue(o, null);
                    if (key.PropertyType == typeof(Guid) && (Guid)value == Guid.Empty)
                        key.SetValue(o, Guid.NewGuid(), null);
                    else if ((key.PropertyType == typeof(int) || key.PropertyType == typeof(long))
                        && key.GetCustomAttribute<KeyAttribute>().AutoGenerate
                        && Convert.ToInt64(value, CultureInfo.InvariantCulture) == 0)
                    {
                        long max = Objects.Where(key.DeclaringType.IsInstanceOfType)
                            .Select(x => Convert.ToInt64(key.GetValue(x, null), CultureInfo.InvariantCulture))
                            .DefaultIfEmpty(0).Max();
                        key.SetValue(o, Convert.ChangeType(max + 1, key.PropertyType, CultureInfo.InvariantCulture), null);
                    }
                }
                Objects.Add(o);
                Members.Add(o);
            }
        }

        /// <summary>Writes all stored objects to the data file (nothing without a data file).</summary>
        internal static void Write()
        {
            lock (Sync)
            {
                if (path == null)
                    return;
                ResolvePending();
                XElement root = new XElement("Data");
                foreach (XPBaseObject o in Objects)
                {
                    XElement element = new XElement(o.GetType().Name);
                    foreach (PropertyInfo p in PersistentProperties(o.GetType()))
                    {
                        object value = p.GetValue(o, null);
                        if (value != null)
                            element.Add(new XElement(p.Name, ToText(value)));
                    }
                    root.Add(element);
                }
                root.Add(Pending);
                string directory = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                new XDocument(root).Save(path);
            }
        }

        /// <summary>Public read-write properties of a storable type, not [NonPersistent].</summary>
        internal static PropertyInfo[] PersistentProperties(Type type)
        {
            lock (Sync)
            {
                if (!PropertyCache.TryGetValue(type, out PropertyInfo[] properties))
                {
                    properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.GetIndexParameters().Length == 0
                            && p.GetGetMethod() != null && p.GetSetMethod() != null
                            && !p.IsDefined(typeof(NonPersistentAttribute), true)
                            && IsStorable(p.PropertyType))
                        .ToArray();
                    PropertyCache[type] = properties;
                }
                return properties;
            }
        }

        private static PropertyInfo KeyOf(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true));
        }

        private static bool IsStorable(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t.IsEnum
                || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(Guid) || t == typeof(byte[]) || typeof(XPBaseObject).IsAssignableFrom(t);
        }

        /// <summary>Turns the elements whose class is now known into objects: first their own
        /// values, then their references (by key), so that objects may point at each other.</summary>
        private static void ResolvePending()
        {
            if (Pending.Count == 0)
                return;
            ScanAssemblies();
            List<Tuple<XPBaseObject, PropertyInfo, string>> references = new List<Tuple<XPBaseObject, PropertyInfo, string>>();
            foreach (XElement element in Pending.ToList())
            {
                // (a constructor or setter may have resolved it already through a nested call)
                if (!ClassesByName.TryGetValue(element.Name.LocalName, out Type type) || !Pending.Remove(element))
                    continue;
                XPBaseObject o = (XPBaseObject)Activator.CreateInstance(type, XpoDefault.Session);
                PropertyInfo[] properties = PersistentProperties(type);
                foreach (XElement child in element.Elements())
                {
                    PropertyInfo p = properties.FirstOrDefault(x => x.Name == child.Name.LocalName);
                    if (p == null)
                        continue;
                    if (typeof(XPBaseObject).IsAssignableFrom(p.PropertyType))
                        references.Add(Tuple.Create(o, p, child.Value));
                    else
                        p.SetValue(o, FromText(child.Value, p.PropertyType), null);
                }
                Objects.Add(o);
                Members.Add(o);
            }

            Dictionary<Type, Dictionary<string, XPBaseObject>> byKey = new Dictionary<Type, Dictionary<string, XPBaseObject>>();
            foreach (Tuple<XPBaseObject, PropertyInfo, string> reference in references)
            {
                Type target = reference.Item2.PropertyType;
                if (!byKey.TryGetValue(target, out Dictionary<string, XPBaseObject> keys))
                {
                    keys = new Dictionary<string, XPBaseObject>();
                    foreach (XPBaseObject candidate in Objects.Where(target.IsInstanceOfType))
                    {
                        PropertyInfo key = KeyOf(candidate.GetType());
                        if (key == null)
                            continue;
                        string text = ToText(key.GetValue(candidate, null));
                        if (text != null && !keys.ContainsKey(text))
                            keys.Add(text, candidate);
                    }
                    byKey.Add(target, keys);
                }
                string wanted = reference.Item3.Trim();
                PropertyInfo targetKey = KeyOf(target);
                if (targetKey != null && wanted.Length > 0)
                {
                    try { wanted = ToText(FromText(wanted, targetKey.PropertyType)); }
                    catch (FormatException) { }
                }
                if (keys.TryGetValue(wanted, out XPBaseObject found))
                    reference.Item2.SetValue(reference.Item1, found, null);
            }
        }

        private static void ScanAssemblies()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!ScannedAssemblies.Add(assembly) || assembly.IsDynamic)
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    if (!t.IsAbstract && typeof(XPBaseObject).IsAssignableFrom(t) && !ClassesByName.ContainsKey(t.Name))
                        ClassesByName.Add(t.Name, t);
                }
            }
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case bool b:
                    return b ? "true" : "false";
                case DateTime d:
                    return d.TimeOfDay == TimeSpan.Zero
                        ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                        : d.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
                case double x:
                    return x.ToString("R", CultureInfo.InvariantCulture);
                case float f:
                    return f.ToString("R", CultureInfo.InvariantCulture);
                case byte[] bytes:
                    return Convert.ToBase64String(bytes);
                case Guid g:
                    return g.ToString();
                case Enum e:
                    return e.ToString();
                case XPBaseObject o:
                    PropertyInfo key = KeyOf(o.GetType());
                    if (key == null)
                        throw new InvalidOperationException(o.GetType().Name + " has no [Key] to be referred to by.");
                    return ToText(key.GetValue(o, null));
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object FromText(string text, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string))
                return text;
            text = text.Trim();
            if (text.Length == 0)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (t == typeof(bool))
                return text == "1" || (text != "0" && bool.Parse(text));
            if (t == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.None);
            if (t == typeof(Guid))
                return Guid.Parse(text);
            if (t == typeof(byte[]))
                return Convert.FromBase64String(text);
            if (t.IsEnum)
                return Enum.Parse(t, text, true);
            return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        private sealed class IdentityComparer : IEqualityComparer<XPBaseObject>
        {
            public bool Equals(XPBaseObject x, XPBaseObject y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(XPBaseObject obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
