/*
 * Turns a byte count into a size in the largest binary unit it reaches, when this object is the
 * provider passed to string.Format. GetFormat returns the instance itself, so string.Format calls
 * Format for each placeholder. Format picks the unit and the number of decimals, and hands
 * anything it does not handle to DefaultFormat.
 */
using System;
using System.Globalization;

namespace Forensic_Video_Report
{
    /// <summary>
    /// Formats a byte count with the "fs" specifier as a size with its unit, for example
    /// string.Format(new FileSizeFormatProvider(), "{0:fs}", 1536) gives "1.50 KB" ("fs1"
    /// gives one decimal). Other specifiers and non-numbers are formatted as usual.
    /// </summary>
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        private const string FileSizeFormat = "fs";
        private const decimal OneKiloByte = 1024M;
        private const decimal OneMegaByte = OneKiloByte * 1024M;
        private const decimal OneGigaByte = OneMegaByte * 1024M;
        private const decimal OneTeraByte = OneGigaByte * 1024M;

        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;
            return null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // A placeholder with no specifier arrives with a null format. Strings are passed
            // through even when they hold digits, so "1536" stays "1536".
            if (format == null || !format.StartsWith(FileSizeFormat) || arg is string)
                return DefaultFormat(format, arg);

            decimal size;
            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return DefaultFormat(format, arg);
            }

            // Sizes below 1024 are not divided and get no decimals: 1023 gives "1,023 Byte" in an
            // English culture. Negative sizes also land here.
            if (size < OneKiloByte)
                return string.Format("{0:N0} Byte", size);

            string suffix;
            // The units are tested from the largest down, so the first one the size reaches is
            // used: 5368709120 is 5 × 1024³ and gives "5.00 GB".
            if (size >= OneTeraByte) { size /= OneTeraByte; suffix = " TB"; }
            else if (size >= OneGigaByte) { size /= OneGigaByte; suffix = " GB"; }
            else if (size >= OneMegaByte) { size /= OneMegaByte; suffix = " MB"; }
            else { size /= OneKiloByte; suffix = " KB"; }

            // The text after "fs" is the count of decimals for N: with "fs0", 3145728 gives "3
            // MB".
            string precision = format.Substring(FileSizeFormat.Length);
            if (string.IsNullOrEmpty(precision))
                precision = "2";
            return string.Format("{0:N" + precision + "}{1}", size, suffix);
        }

        private static string DefaultFormat(string format, object arg)
        {
            IFormattable formattable = arg as IFormattable;
            if (formattable != null)
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            return arg == null ? string.Empty : arg.ToString();
        }
    }
}
