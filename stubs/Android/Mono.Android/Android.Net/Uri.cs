// Stand-in of Mono.Android: Android.Net.Uri, an immutable URI reference ("content://authority/path",
// "file:///path", "package:name", a plain path), parsed for real; and its Builder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        internal Uri()
        {
        }

        public abstract string Scheme { get; }

        public abstract string SchemeSpecificPart { get; }

        public abstract string Authority { get; }

        public abstract string Host { get; }

        public abstract string Path { get; }

        public abstract IList<string> PathSegments { get; }

        public abstract string LastPathSegment { get; }

        public abstract Builder BuildUpon();

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
                throw new ArgumentNullException(nameof(uriString));
            return new StringUri(uriString);
        }

        /// <summary>A "file://" uri of a Java.IO.File (its absolute path).</summary>
        public static Uri FromFile(Java.IO.File file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            return new Builder().Scheme("file").Authority("").Path(file.AbsolutePath).Build();
        }

        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => baseUri.BuildUpon().AppendEncodedPath(pathSegment).Build();

        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public static string Encode(string s, string allow)
        {
            if (s == null)
                return null;
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if (b < 128 && (char.IsLetterOrDigit(c) || "_-!.~'()*".IndexOf(c) >= 0 || (allow != null && allow.IndexOf(c) >= 0)))
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public override bool Equals(object obj) => obj is Uri other && other.ToString() == ToString();

        public override int GetHashCode() => ToString().GetHashCode();

        sealed class StringUri : Uri
        {
            readonly string text;
            readonly string scheme, ssp, fragment;
            readonly string authority, path, query;
            readonly bool hierarchical;

            public StringUri(string text)
            {
                this.text = text;
                int hash = text.IndexOf('#');
                fragment = hash < 0 ? null : text.Substring(hash + 1);
                string rest = hash < 0 ? text : text.Substring(0, hash);
                int colon = rest.IndexOf(':');
                int firstDelimiter = rest.IndexOfAny(new[] { '/', '?', '#' });
                if (colon > 0 && (firstDelimiter < 0 || colon < firstDelimiter))
                {
                    scheme = rest.Substring(0, colon);
                    ssp = rest.Substring(colon + 1);
                }
                else
                {
                    ssp = rest;
                }
                hierarchical = scheme == null || ssp.StartsWith("/", StringComparison.Ordinal);
                if (!hierarchical)
                    return;
                string hier = ssp;
                int q = hier.IndexOf('?');
                if (q >= 0)
                {
                    query = hier.Substring(q + 1);
                    hier = hier.Substring(0, q);
                }
                if (hier.StartsWith("//", StringComparison.Ordinal))
                {
                    int slash = hier.IndexOf('/', 2);
                    authority = slash < 0 ? hier.Substring(2) : hier.Substring(2, slash - 2);
                    path = slash < 0 ? "" : hier.Substring(slash);
                }
                else
                {
                    path = hier;
                }
            }

            public override string Scheme => scheme;

            public override string SchemeSpecificPart => Decode(ssp);

            public override string Authority => Decode(authority);

            public override string Host
            {
                get
                {
                    if (authority == null) return null;
                    string host = authority;
                    int at = host.LastIndexOf('@');
                    if (at >= 0) host = host.Substring(at + 1);
                    int colon = host.LastIndexOf(':');
                    if (colon >= 0 && !host.EndsWith("]", StringComparison.Ordinal)) host = host.Substring(0, colon);
                    return Decode(host);
                }
            }

            public override string Path => hierarchical ? Decode(path) : null;

            public override IList<string> PathSegments =>
                (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList();

            public override string LastPathSegment => PathSegments.LastOrDefault();

            public override Builder BuildUpon()
            {
                var builder = new Builder().Scheme(scheme);
                // An opaque uri is rebuilt from its decoded part and encoded again, so characters
                // outside letters, digits, "_-!.~'()*" and "/:@" come back escaped. For example,
                // "tel:+123" rebuilds as "tel:%2B123" here, while Android keeps the part's
                // original encoding.
                if (!hierarchical)
                    return builder.OpaquePart(Decode(ssp)).EncodedFragment(fragment);
                if (authority != null)
                    builder.EncodedAuthority(authority);
                return builder.EncodedPath(path).EncodedQuery(query).EncodedFragment(fragment);
            }

            public override string ToString() => text;
        }

        /// <summary>Builds a uri from its parts.</summary>
        public sealed partial class Builder : Java.Lang.Object
        {
            string scheme, opaquePart, authority, path, query, fragment;

            public Builder Scheme(string value) { scheme = value; return this; }

            public Builder OpaquePart(string value) { opaquePart = Encode(value, "/:@"); return this; }

            public Builder Authority(string value) { authority = Encode(value, ":@[]"); opaquePart = null; return this; }

            public Builder EncodedAuthority(string value) { authority = value; opaquePart = null; return this; }

            public Builder Path(string value) { path = value == null ? null : string.Join("/", value.Split('/').Select(s => Encode(s, ":@"))); opaquePart = null; return this; }

            public Builder EncodedPath(string value) { path = value; opaquePart = null; return this; }

            public Builder AppendPath(string segment) => AppendEncodedPath(Encode(segment, ":@"));

            /// <summary>
            /// Unlike Android, this stub skips an empty segment and trims slashes from both sides
            /// of the join. Android only adds one '/' when the old path lacks a trailing one and
            /// keeps the segment as given. So "/x" plus "/a" gives "/x/a" here but "/x//a" on
            /// Android, and "/x" plus "" stays "/x" here but becomes "/x/" there.
            /// </summary>
            public Builder AppendEncodedPath(string segment)
            {
                opaquePart = null;
                if (string.IsNullOrEmpty(segment))
                    return this;
                if (string.IsNullOrEmpty(path))
                    path = segment.StartsWith("/", StringComparison.Ordinal) ? segment : "/" + segment;
                else
                    path = path.TrimEnd('/') + "/" + segment.TrimStart('/');
                return this;
            }

            public Builder EncodedQuery(string value) { query = value; return this; }

            public Builder EncodedFragment(string value) { fragment = value; return this; }

            public Uri Build()
            {
                var sb = new StringBuilder();
                if (scheme != null)
                    sb.Append(scheme).Append(':');
                if (opaquePart != null)
                {
                    sb.Append(opaquePart);
                }
                else
                {
                    if (authority != null)
                        sb.Append("//").Append(authority);
                    if (!string.IsNullOrEmpty(path))
                        sb.Append(authority != null && !path.StartsWith("/", StringComparison.Ordinal) ? "/" : "").Append(path);
                    if (query != null)
                        sb.Append('?').Append(query);
                }
                if (fragment != null)
                    sb.Append('#').Append(fragment);
                return Parse(sb.ToString());
            }

            public override string ToString() => Build().ToString();
        }
    }
}
