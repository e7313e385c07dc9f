// Stand-in of Mono.Android: Java.Lang.ICharSequence and Java.Lang.String.
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public partial interface ICharSequence : IEnumerable<char>, Android.Runtime.IJavaObject
    {
        char CharAt(int index);

        int Length();

        ICharSequence SubSequenceFormatted(int start, int end);

        string ToString();
    }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? "";
        }

        /// <summary>
        /// An index out of range throws .NET's IndexOutOfRangeException in this stub, unlike Java,
        /// which throws StringIndexOutOfBoundsException.
        /// </summary>
        public char CharAt(int index) => value[index];

        public int Length() => value.Length;

        public ICharSequence SubSequenceFormatted(int start, int end) => new String(value.Substring(start, end - start));

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is String other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();

        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator String(string value) => value == null ? null : new String(value);

        public static explicit operator string(String value) => value?.value;
    }
}
