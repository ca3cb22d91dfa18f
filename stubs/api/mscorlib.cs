// Stand-in for the Script# corlib API (not served by any registry): declarations of the members that src/
// calls, mapped to the JavaScript of the browser and npm's scriptsharp runtime (ss.js).
using System.Runtime.CompilerServices;

namespace System
{
    public class Object { public extern virtual string ToString(); }
    public abstract class ValueType { }
    public struct Void { }
    public struct Boolean { }
    public struct Char { }
    public struct IntPtr { }
    public struct Int32 { [ScriptAlias("parseInt({0})")] public static extern int Parse(string s); }
    public struct Double { [ScriptAlias("parseFloat({0})")] public static extern double Parse(string s); }
    /// <summary>
    /// Only these members are declared, so src/ can't use Length, Split or IndexOf, which Script#'s
    /// String has.
    /// </summary>
    public class String
    {
        [ScriptAlias("ss.format")] public static extern string Format(string format, params object[] args);
        [ScriptAlias("ss.emptyString({0})")] public static extern bool IsNullOrEmpty(string s);
        [ScriptAlias("ss.replaceString({this}, {0}, {1})")] public extern string Replace(string oldValue, string newValue);
        public extern string Trim();
        public extern string Substr(int start);
        public extern char this[int index] { get; }
    }
    public abstract class Array { }
    public abstract class Attribute { }
    public class ParamArrayAttribute : Attribute { }
    public abstract class Delegate { }
    public abstract class MulticastDelegate : Delegate { }
    public struct RuntimeTypeHandle { }
    public class Type
    {
        [ScriptAlias("ss.typeName({this})")] public extern string FullName { get; }
        [ScriptAlias("delete {0}[{1}]")] public static extern void DeleteField(object o, string name);
    }
    /// <summary>
    /// Only Max, Min and Round are declared, though JavaScript's Math, which IgnoreNamespace maps
    /// this to, also has Abs, Floor, Ceil and more.
    /// </summary>
    [IgnoreNamespace] public static class Math
    {
        public static extern double Max(double a, double b);
        public static extern double Min(double a, double b);
        public static extern double Round(double a);
    }
    public delegate void Action();
    public delegate void Action<T>(T arg);
    public delegate void Action<T1, T2>(T1 arg1, T2 arg2);
}

namespace System.Collections.Generic
{
    [ScriptName("Object")]
    public class Dictionary { public extern Dictionary(params object[] nameValuePairs); }
    [ScriptName("Object")]
    public class Dictionary<TKey, TValue> : Dictionary
    {
        public extern TValue this[TKey key] { get; set; }
        [ScriptAlias("ss.clearKeys({this})")] public extern void Clear();
        public extern Enumerator<KeyValuePair<TKey, TValue>> GetEnumerator();
    }
    public class KeyValuePair<TKey, TValue> { public TKey Key; public TValue Value; }
    [ScriptName("Array")]
    public class List<T>
    {
        public extern List(params T[] items);
        public extern T this[int index] { get; }
        [ScriptName("length")] public int Count;
        [ScriptName("push")] public extern void Add(T item);
    }
    public class Enumerator<T> { public extern T Current { get; } public extern bool MoveNext(); }
}

namespace System.Runtime.CompilerServices
{
    public class ImportedAttribute : Attribute { }
    public class IgnoreNamespaceAttribute : Attribute { }
    public class PreserveNameAttribute : Attribute { }
    public class PreserveCaseAttribute : Attribute { }
    public class AlternateSignatureAttribute : Attribute { }
    public class ScriptNameAttribute : Attribute { public ScriptNameAttribute(string name) { } }
    public class ScriptAliasAttribute : Attribute { public ScriptAliasAttribute(string alias) { } }
    public static class Script { public static extern object Literal(string format, params object[] args); }
}

namespace System.RegularExpressions
{
    [IgnoreNamespace] public class RegExp { public extern RegExp(string pattern); public extern bool Test(string s); }
}

namespace System.Linq { }
namespace System.Script.Serialization { }
namespace System.Serialization { }

namespace System.Reflection
{
    public class DefaultMemberAttribute : Attribute { public DefaultMemberAttribute(string memberName) { } }
}
