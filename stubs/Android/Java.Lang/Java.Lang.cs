// Plain stand-in for Java's java.lang / java.util types as Xamarin binds them (the Android host cannot run here).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Root of every Java-side object; here a plain .NET object with a fake handle.</summary>
    public class Object : IJavaObject
    {
        private static long _nextHandle;
        private readonly IntPtr _handle = new IntPtr(System.Threading.Interlocked.Increment(ref _nextHandle));

        /// <summary>Creates the object.</summary>
        public Object() { }

        /// <summary>Wraps an existing Java reference (there is none here: same as the parameterless constructor).</summary>
        protected Object(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>A unique non-zero handle standing for the Java peer.</summary>
        public IntPtr Handle => _handle;

        /// <summary>Releases the (pretend) Java peer.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Override to release resources.</summary>
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>A Java character sequence.</summary>
    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        /// <summary>Number of characters.</summary>
        int Length();
        /// <summary>Character at an index.</summary>
        char CharAt(int index);
    }

    /// <summary>java.lang.String wrapper.</summary>
    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;
        /// <summary>Wraps a .NET string.</summary>
        public String(string value) { _value = value ?? string.Empty; }
        /// <inheritdoc/>
        public int Length() => _value.Length;
        /// <inheritdoc/>
        public char CharAt(int index) => _value[index];
        /// <inheritdoc/>
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _value.GetEnumerator();
        /// <inheritdoc/>
        public override string ToString() => _value;
    }

    /// <summary>Java throwable, a .NET exception here.</summary>
    public class Throwable : System.Exception
    {
        /// <summary>Creates the throwable.</summary>
        public Throwable() { }
        /// <summary>Creates the throwable with a message.</summary>
        public Throwable(string message) : base(message) { }
    }

    /// <summary>java.lang.Exception.</summary>
    public class Exception : Throwable
    {
        /// <summary>Creates the exception.</summary>
        public Exception() { }
        /// <summary>Creates the exception with a message.</summary>
        public Exception(string message) : base(message) { }
    }

    /// <summary>java.lang.RuntimeException.</summary>
    public class RuntimeException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public RuntimeException() { }
        /// <summary>Creates the exception with a message.</summary>
        public RuntimeException(string message) : base(message) { }
    }

    /// <summary>java.lang.IllegalArgumentException.</summary>
    public class IllegalArgumentException : RuntimeException
    {
        /// <summary>Creates the exception.</summary>
        public IllegalArgumentException() { }
        /// <summary>Creates the exception with a message.</summary>
        public IllegalArgumentException(string message) : base(message) { }
    }

    /// <summary>java.lang.IllegalStateException.</summary>
    public class IllegalStateException : RuntimeException
    {
        /// <summary>Creates the exception with a message.</summary>
        public IllegalStateException(string message) : base(message) { }
    }

    /// <summary>java.lang.IllegalAccessException.</summary>
    public class IllegalAccessException : Exception
    {
        /// <summary>Creates the exception with a message.</summary>
        public IllegalAccessException(string message) : base(message) { }
    }

    /// <summary>java.lang.NoSuchFieldException.</summary>
    public class NoSuchFieldException : Exception
    {
        /// <summary>Creates the exception with a message.</summary>
        public NoSuchFieldException(string message) : base(message) { }
    }

    /// <summary>java.lang.ClassNotFoundException.</summary>
    public class ClassNotFoundException : Exception
    {
        /// <summary>Creates the exception with a message.</summary>
        public ClassNotFoundException(string message) : base(message) { }
    }

    /// <summary>java.lang.Class: no Java classes exist here, so every look-up fails as on a device lacking the class.</summary>
    public sealed class Class : Object
    {
        private Class() { }

        /// <summary>Finds a Java class by name: always throws ClassNotFoundException (no Java runtime).</summary>
        public static Class ForName(string className) => throw new ClassNotFoundException(className);

        /// <summary>Finds a public field by name.</summary>
        public Reflect.Field GetField(string name) => throw new NoSuchFieldException(name);
    }
}

namespace Java.Lang.Reflect
{
    /// <summary>java.lang.reflect.Field; only obtainable from Class.GetField, which finds none here.</summary>
    public sealed class Field : Java.Lang.Object
    {
        private readonly bool _value;
        internal Field(bool value) { _value = value; }
        /// <summary>Whether access checks are suppressed.</summary>
        public bool Accessible { get; set; }
        /// <summary>Reads the field as a boolean.</summary>
        public bool GetBoolean(Java.Lang.Object obj) => Accessible ? _value : throw new IllegalAccessException("not accessible");
    }
}

namespace Java.Util
{
    /// <summary>java.util.Locale: the process's current culture.</summary>
    public sealed class Locale : Java.Lang.Object
    {
        private readonly System.Globalization.CultureInfo _culture;
        private Locale(System.Globalization.CultureInfo culture) { _culture = culture; }
        /// <summary>The default locale (current UI culture).</summary>
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentUICulture);
        /// <summary>Two-letter language code (e.g. "en"); empty for the invariant culture.</summary>
        public string Language => _culture.TwoLetterISOLanguageName == "iv" ? string.Empty : _culture.TwoLetterISOLanguageName;
    }

    /// <summary>java.util.BitSet.</summary>
    public sealed class BitSet : Java.Lang.Object
    {
        private readonly HashSet<int> _bits = new HashSet<int>();
        /// <summary>Clears all bits.</summary>
        public void Clear() => _bits.Clear();
        /// <summary>Sets a bit.</summary>
        public void Set(int bitIndex) => _bits.Add(bitIndex);
        /// <summary>Reads a bit.</summary>
        public bool Get(int bitIndex) => _bits.Contains(bitIndex);
    }
}
