// Stand-in for the Java bindings (Java.Lang, Java.Net) and Android.Runtime of Xamarin.Android:
// plain .NET objects, no Java VM.
using System;
using System.IO;
using System.Net.Http;

namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    public class Object : Android.Runtime.IJavaObject
    {
        internal object Value { get; set; }

        public static implicit operator Object(bool value)
        {
            return new Object { Value = value };
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new Object { Value = value };
        }

        public static explicit operator string(Object value)
        {
            return value == null ? null : (string)value.Value;
        }

        public static explicit operator int(Object value)
        {
            return (int)value.Value;
        }
    }

    public class Integer : Object
    {
        public Integer(int value)
        {
            Value = value;
        }
    }
}

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        private readonly string _spec;

        public URL(string spec)
        {
            _spec = spec;
        }

        public Stream OpenStream()
        {
            return new MemoryStream(new HttpClient().GetByteArrayAsync(_spec).GetAwaiter().GetResult());
        }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer,
        TransferLocalRef
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject
        {
            // A plain .NET cast that throws InvalidCastException, unlike Xamarin's JavaCast, which
            // checks the Java-side type.
            return (T)instance;
        }
    }

    /// <summary>
    /// Names the app's Resource class, as Xamarin's Resource.designer.cs does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
