/*
 * Writes delimited text to a file one value at a time. AppendValue puts the list separator before
 * every value except the first on a line, and InsertNewLine ends the line and resets that state.
 * The separator comes from the current culture and is replaced when it matches the decimal
 * separator. Dispose flushes and closes the file, and from then on both write methods throw
 * ObjectDisposedException.
 */
using System;
using System.IO;
using System.Globalization;

namespace SQLCRLib.ReportBuilding
{
    public class CsvBuilder
    {
        private StreamWriter outputStream;
        private string outputFilePath = string.Empty;
        /// <summary>
        /// Captured once per instance, so culture changes after construction do not affect it.
        /// </summary>
        private string listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        private bool isLineEmpty = true;
        private bool disposed;

        public bool isHeaderAdded = false;

        public CsvBuilder(string outputFile)
        {
            outputFilePath = outputFile;

            adjustListSeparator();

            // Append is false, so an existing file is overwritten; with no encoding given,
            // StreamWriter writes UTF-8.
            outputStream = new StreamWriter(outputFile, false);
        }

        public void AppendValue(string value)
        {
            if (this.disposed)
                throw new ObjectDisposedException(ToString());

            // The first value on a line gets no leading separator.
            if (isLineEmpty)
            {
                isLineEmpty = false;
            }
            else
            {
                outputStream.Write(listSeparator);
            }

            // Values with the separator, a quote or a line break (CR or LF) are quoted with inner
            // quotes doubled; other values are written raw, and a null value throws.
            if (value.Contains(listSeparator) || value.Contains(StringResolver.ResolveString(-815919505))
                || value.IndexOfAny(new char[] { '\r', '\n' }) >= 0)
            {
                value = value.Replace(StringResolver.ResolveString(-815919505), StringResolver.ResolveString(-815919513));
                value = StringResolver.ResolveString(-815919505) + value + StringResolver.ResolveString(-815919505);
            }

            outputStream.Write(value);
        }

        public void InsertNewLine()
        {
            if (this.disposed)
                throw new ObjectDisposedException(ToString());

            outputStream.Write(Environment.NewLine);
            // The next AppendValue starts a fresh line without a leading separator.
            isLineEmpty = true;
        }

        private void adjustListSeparator()
        {
            // When the list and decimal separators are equal, a decimal number would split into
            // two fields, so an alternative resolved separator is used instead.
            if (!string.Equals(listSeparator, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                return;

            this.listSeparator = StringResolver.ResolveString(-815919524);
        }


        #region IDisposable Support ==============================================================

        public void Dispose()
        {
            // SuppressFinalize runs only after a successful Dispose(true); if the flush throws,
            // the finalizer still runs later.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path skips the stream, since it may already have been finalized. The stream
        /// is disposed even when the flush fails, and that error reaches the caller.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (outputStream != null)
                    {
                        try
                        {
                            outputStream.Flush();
                        }
                        finally
                        {
                            outputStream.Dispose();
                        }
                    }
                }
            }

            // Set on every path, so repeat Dispose calls do nothing and later writes throw.
            this.disposed = true;
        }

        ~CsvBuilder()
        {
            // The finalizer only marks the object disposed; it does not flush the stream.
            this.Dispose(false);
        }

        #endregion
    }
}
