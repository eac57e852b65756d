// Replacement for Microsoft.VisualBasic.FileIO.TextFieldParser: Debian's Mono has no runtime assembly for
// Microsoft.VisualBasic. Only the members that src/SerifActor.cs calls, parsing for real:
// delimited fields, fields in double quotes (which may hold delimiters, "" for a quote, and line breaks),
// comment lines, and trimming of white space around fields.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace Microsoft.VisualBasic.FileIO
{
    public enum FieldType { Delimited, FixedWidth }

    /// <summary>
    /// The library's exception also carries a LineNumber property. Here the line number is only
    /// inside the message text.
    /// </summary>
    public class MalformedLineException : Exception
    {
        public MalformedLineException(string message) : base(message) { }
    }

    public class TextFieldParser : IDisposable
    {
        readonly TextReader Reader;
        long LineNumber;
        string Pending;

        /// <summary>
        /// TextFieldType is stored but never read: every line is split on Delimiters. The library
        /// instead cuts fixed-width fields by FieldWidths when this is FixedWidth.
        /// </summary>
        public FieldType TextFieldType { get; set; }
        public string[] CommentTokens { get; set; }
        public string[] Delimiters { get; set; }
        public bool HasFieldsEnclosedInQuotes { get; set; }
        public bool TrimWhiteSpace { get; set; }

        public TextFieldParser(Stream stream, Encoding encoding)
        {
            Reader = new StreamReader(stream, encoding);
            CommentTokens = new string[0];
            Delimiters = new string[0];
        }

        /// <summary>True when only blank or comment lines (or nothing) are left.</summary>
        public bool EndOfData
        {
            get { return NextLine() == null; }
        }

        /// <summary>The next line that is neither blank nor a comment, kept until it is read.</summary>
        string NextLine()
        {
            while (Pending == null)
            {
                string line = Reader.ReadLine();
                if (line == null) return null;
                LineNumber++;
                if (line.Trim().Length > 0
                    && (CommentTokens == null || !CommentTokens.Any(t => t.Length > 0 && line.StartsWith(t, StringComparison.Ordinal))))
                {
                    Pending = line;
                }
            }
            return Pending;
        }

        public string[] ReadFields()
        {
            string line = NextLine();
            if (line == null) return null;
            Pending = null;
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            int i = 0;
            while (true)
            {
                string rest = line.Substring(i);
                if (HasFieldsEnclosedInQuotes && rest.TrimStart().StartsWith("\""))
                {
                    i += rest.Length - rest.TrimStart().Length + 1;
                    while (true)
                    {
                        if (i >= line.Length)
                        {
                            string next = Reader.ReadLine();
                            if (next == null) throw new MalformedLineException("Line " + LineNumber + ": a quote is not closed.");
                            LineNumber++;
                            field.Append('\n');
                            line = next;
                            i = 0;
                            continue;
                        }
                        if (line[i] == '"')
                        {
                            if (i + 1 < line.Length && line[i + 1] == '"')
                            {
                                field.Append('"');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        field.Append(line[i++]);
                    }
                    int d = NextDelimiter(line, i);
                    if (line.Substring(i, (d < 0 ? line.Length : d) - i).Trim().Length > 0)
                        throw new MalformedLineException("Line " + LineNumber + ": text after a closing quote.");
                    fields.Add(field.ToString());
                    field.Clear();
                    if (d < 0) break;
                    i = d + DelimiterAt(line, d).Length;
                }
                else
                {
                    int d = NextDelimiter(line, i);
                    string f = d < 0 ? line.Substring(i) : line.Substring(i, d - i);
                    fields.Add(TrimWhiteSpace ? f.Trim() : f);
                    if (d < 0) break;
                    i = d + DelimiterAt(line, d).Length;
                }
            }
            return fields.ToArray();
        }

        int NextDelimiter(string line, int from)
        {
            for (int i = from; i < line.Length; i++)
            {
                if (DelimiterAt(line, i) != null) return i;
            }
            return -1;
        }

        string DelimiterAt(string line, int i)
        {
            return Delimiters.FirstOrDefault(d => d.Length > 0 && string.CompareOrdinal(line, i, d, 0, d.Length) == 0);
        }

        public void Dispose()
        {
            Reader.Dispose();
        }
    }
}
